/*
 * Stores one value per integer code for handing data between scenes. Setting a code replaces its
 * earlier value, reading it removes it so each value can be taken only once, and an absent code
 * yields the type's default.
 */
using System.Collections.Generic;

public static class SceneData
{
	private static Dictionary<int, object> handleToData = new Dictionary<int, object>();

	public static void SetTransferData(int code, object data)
	{
		handleToData.Remove(code);
		handleToData.Add(code, data);
	}

	public static T GetTransferData<T>(int code) where T : struct
	{
		if (handleToData.ContainsKey(code))
		{
			object result = handleToData[code];
			handleToData.Remove(code);
			return (T)result;
		}
		return default(T);
	}
}
