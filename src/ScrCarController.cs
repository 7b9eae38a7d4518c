/*
 * Reads the Rigidbody and the Fillable tanks once in Awake and computes dashboard values whenever
 * they are read. PushEngine sets the working state, tells each subscriber listening for the
 * matching event, and has the CarStarter play its sound. Update then moves the temperature toward
 * the new state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car's root: the engine, what its dashboard reads, and the parts that listen for its events.
/// </summary>
public class ScrCarController : MonoBehaviour
{
    public interface CarSubscriber
    {
        CarEvents[] events { get; }
        void UpdateData(CarEvents eventtype);
    }
    public enum CarEvents
    {
        EngineOff,
        EngineOn
    }
    public List<CarSubscriber> carsubs = new List<CarSubscriber>();
    public float maxSpeed = 50f;
    public float heatTime = 120f;
    Rigidbody rb;
    Fillable[] fills;
    float temperature;
    public bool isWorking { get; private set; }
    public int IntIsWorking => isWorking ? 1 : 0;
    public CarBattery getBattery => GetComponentInChildren<CarBattery>();
    public float RelativeFuel => Relative(FillType.Fuel);
    public float RelativeOil => Relative(FillType.Oil);
    /// <summary>
    /// The fraction of maxSpeed, with no cap at 1; a speed of 25 against the default 50 gives 0.5.
    /// </summary>
    public float RelativeSpeed => rb.velocity.magnitude / maxSpeed;
    public float longitSpeed => Vector3.Dot(rb.velocity, transform.forward);
    /// <summary>
    /// Already runs from 0 to 1. With heatTime 120, it gains 1/120 per second of running, so 60 s
    /// from cold reads 0.5.
    /// </summary>
    public float RelativeTemperature => temperature;
    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        fills = GetComponentsInChildren<Fillable>();
    }
    float Relative(FillType type)
    {
        Fillable fl = Array.Find(fills, x => x.fillType == type);
        // The fill of the first tank of that type. With no such tank, Find gives null and this
        // throws.
        return fl.currentLitres / fl.maxLitres;
    }
    public void PushEngine(bool state)
    {
        isWorking = state;
        CarEvents ev = state ? CarEvents.EngineOn : CarEvents.EngineOff;
        // Iterates a copy, so subscribers added or removed during the calls do not change this
        // loop.
        Utils.Modify(carsubs.ToArray(), x =>
        {
            if (Array.IndexOf(x.events, ev) >= 0) x.UpdateData(ev);
        });
        GetComponentInChildren<CarStarter>().StarterSound(state);
    }
    void Update()
    {
        // Warms toward 1 over heatTime seconds while the engine works, cools back while off.
        temperature = Mathf.MoveTowards(temperature, IntIsWorking, Time.deltaTime / heatTime);
    }
}
