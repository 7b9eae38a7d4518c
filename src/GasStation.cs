using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The pump: while its nozzle is on an inlet it pumps fuel into it at its rate until it is full;
/// when the nozzle leaves, the inlet is ended.
/// </summary>
public class GasStation : MonoBehaviour
{
    [SerializeField]
    float rate = 0.5f;
    FuelPistol pistol;
    SingleCoroutine corut;

    void Start()
    {
        corut = new SingleCoroutine(this);
        pistol = GetComponentInChildren<FuelPistol>();
        pistol.Initialize(this);
    }

    public void StartFill()
    {
        corut.StartCoroutine(pump(pistol.currFill.Open()));
    }

    public void EndFill()
    {
        corut.Reset();
        pistol.currFill?.End();
    }

    IEnumerator pump(Func<float, bool> fill)
    {
        while (fill(rate * Time.deltaTime))
        {
            yield return null;
        }
        pistol.LimitSound();
        corut.EndCoroutine();
    }
}
