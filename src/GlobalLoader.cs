using System;
using System.Collections.Generic;
using Club.Saves;
using UnityEngine;

/// <summary>
/// Holds the item prefabs by id and calls the updaters each frame until they return true; loads the
/// save at its start and writes it when the game quits.
/// </summary>
public class GlobalLoader : MonoBehaviour
{
    public Item[] items;

    private List<Func<bool>> updaters = new List<Func<bool>>();

    private Stack<DynamicTransform> dynamics = new Stack<DynamicTransform>();

    public float collectedFuel { get; private set; }

    public Item GetItem(int id)
    {
        return Array.Find(items, x => x.getId == id);
    }

    public void Updater(Func<bool> act)
    {
        updaters.Add(act);
    }

    /// <summary>
    /// While the owner lives, Escape runs the action when the condition holds.
    /// </summary>
    public void WantEscape(MonoBehaviour owner, Action act, Func<bool> condition)
    {
        Updater(() =>
        {
            if (owner == null)
            {
                return true;
            }
            if (Input.GetKeyDown(KeyCode.Escape) && condition())
            {
                act();
            }
            return false;
        });
    }

    /// <summary>
    /// Calls act about once a second with the seconds passed, until it returns true.
    /// </summary>
    public void SecondUpdater(Func<float, bool> act)
    {
        float passed = 0f;
        Updater(() =>
        {
            passed += Time.deltaTime;
            if (passed < 1f)
            {
                return false;
            }
            float dt = passed;
            passed = 0f;
            return act(dt);
        });
    }

    public DynamicTransform GetDynamicTransform(Vector3 position)
    {
        DynamicTransform dyn = dynamics.Count > 0 ? dynamics.Pop() : new DynamicTransform();
        dyn.position = position;
        return dyn;
    }

    public void ReturnDynamicTransform(DynamicTransform dyn)
    {
        dynamics.Push(dyn);
    }

    public void CollectFuel(float litres)
    {
        collectedFuel += litres;
    }

    private void Start()
    {
        Save.Load();
    }

    private void OnApplicationQuit()
    {
        Save.Write();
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
