/*
 * Keeps each loaded asset by path for the life of the program, with one cache per T. A path that
 * fails to load caches null and is never tried again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resources.Load, cached by path.
/// </summary>
public static class Res<T> where T : Object
{
    private static Dictionary<string, T> cache = new Dictionary<string, T>();

    public static T Load(string path)
    {
        if (!cache.TryGetValue(path, out T res))
        {
            res = Resources.Load<T>(path);
            cache[path] = res;
        }
        return res;
    }
}
