using UnityEngine;

/// <summary>
/// The one live T of the scene, found once and found again after the cached one is destroyed;
/// null while the scene has none.
/// </summary>
public static class Sing<T> where T : Object
{
    private static T cached;

    public static T get
    {
        get
        {
            if (cached == null)
            {
                cached = Object.FindObjectOfType<T>();
            }
            return cached;
        }
    }
}
