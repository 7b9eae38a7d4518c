/*
 * Passes changes in this object's child list on to the assigned AutoResize, when one is set.
 */
using UnityEngine;

public class Resizable : MonoBehaviour
{
	public AutoResize instance;

	private void OnTransformChildrenChanged()
	{
		if (!(instance == null))
		{
			instance.OnChildrenChanged();
		}
	}
}
