using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A list whose listeners are called with it after each change; only the list itself is saved.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class NotifiedList<T>
{
    [JsonProperty]
    private List<T> list = new List<T>();

    private Action<List<T>> listeners = x => { };

    public int Count => list.Count;

    public T this[int i] => list[i];

    public List<T> Get()
    {
        return list;
    }

    public void Register(Action<List<T>> act)
    {
        listeners += act;
    }

    public void Change(Action<List<T>> act)
    {
        act(list);
        listeners(list);
    }
}
