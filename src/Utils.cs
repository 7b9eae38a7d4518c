/*
 * Extension helpers over lists, arrays and enums, plus an Euler-angle helper. LateStart wraps act
 * in a countdown callback handed to the GlobalLoader's Updater; the callback returns false until
 * the count runs out, then runs act and returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    public static void Modify<T>(this IList<T> list, Action<T> act)
    {
        for (int i = 0; i < list.Count; i++)
        {
            act(list[i]);
        }
    }

    public static void Modify<T>(this IList<T> list, Action<T, int> act)
    {
        for (int i = 0; i < list.Count; i++)
        {
            act(list[i], i);
        }
    }

    public static T random<T>(this T[] arr)
    {
        // Each element has an equal chance. An empty array gets index 0 from Range and throws.
        return arr[UnityEngine.Random.Range(0, arr.Length)];
    }

    /// <summary>
    /// n different elements of the source, picked at random.
    /// </summary>
    public static List<T> SelectRandom<T>(this IEnumerable<T> src, int n)
    {
        var pool = new List<T>(src);
        var res = new List<T>();
        for (int i = 0; i < n; i++)
        {
            // Picks are removed from the pool, so no position is picked twice. Asking for more
            // than the source holds empties the pool, and the index then throws.
            int k = UnityEngine.Random.Range(0, pool.Count);
            res.Add(pool[k]);
            pool.RemoveAt(k);
        }
        return res;
    }

    public static int ToInt(this Enum e)
    {
        return Convert.ToInt32(e);
    }

    /// <summary>
    /// Runs the action that many frames later.
    /// </summary>
    public static void LateStart(int frames, Action act)
    {
        Sing<GlobalLoader>.get.Updater(() =>
        {
            // Pre-decrement: LateStart(1, act) runs act on the first call and LateStart(3, act) on
            // the third. Zero or negative counts also run on the first call.
            if (--frames > 0)
            {
                return false;
            }
            act();
            return true;
        });
    }

    /// <summary>
    /// The Euler angles of the rotation, each in -180..180.
    /// </summary>
    public static Vector3 eulerRotation(Quaternion rot)
    {
        Vector3 e = rot.eulerAngles;
        for (int i = 0; i < 3; i++)
        {
            // eulerAngles come in 0..360, so 270 becomes -90, while exactly 180 stays 180.
            if (e[i] > 180f)
            {
                e[i] -= 360f;
            }
        }
        return e;
    }
}
