using System;
using System.Collections.Generic;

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
}
