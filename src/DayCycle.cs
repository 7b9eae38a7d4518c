using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's days: time goes on each frame, and each registered IDay hears when a new day starts.
/// </summary>
public class DayCycle : MonoBehaviour
{
    public float dayLength = 1440f;

    private float time;

    private List<IDay> days = new List<IDay>();

    public float relativeTime => time / dayLength % 1f;

    public int GetDay()
    {
        return (int)(time / dayLength);
    }

    public void RegisterSelf(IDay day)
    {
        days.Remove(day);
        days.Add(day);
    }

    public void UnRegisterSelf(IDay day)
    {
        days.Remove(day);
    }

    private void Update()
    {
        int day = GetDay();
        time += Time.deltaTime;
        if (GetDay() != day)
        {
            Utils.Modify(days.ToArray(), x => x.DayUpdate(GetDay()));
        }
    }
}
