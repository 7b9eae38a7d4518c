using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the item prefabs by id and calls the updaters each frame until they return true.
/// </summary>
public class GlobalLoader : MonoBehaviour
{
    public Item[] items;

    private List<Func<bool>> updaters = new List<Func<bool>>();

    public Item GetItem(int id)
    {
        return Array.Find(items, x => x.getId == id);
    }

    public void Updater(Func<bool> act)
    {
        updaters.Add(act);
    }

    private void Update()
    {
        foreach (Func<bool> act in updaters.ToArray())
        {
            if (act())
            {
                updaters.Remove(act);
            }
        }
    }
}
