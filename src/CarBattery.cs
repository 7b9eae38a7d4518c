/*
 * Keeps a 0–1 charge that Use drains and Charge refills, both clamped; getCharge scales it by the
 * TechnicItem's weartear, so a worn battery reads lower.
 */
using UnityEngine;

public class CarBattery : MonoBehaviour
{
    private float charge = 1f;
    private TechnicItem tc;
    void Start()
    {
        tc = GetComponent<TechnicItem>();
    }
    public float getCharge()
    {
        return tc.weartear * charge;
    }
    public void Use(float delta)
    {
        charge = Mathf.Clamp01( charge - delta );
    }
    public void Charge(float delta)
    {
        charge = Mathf.Clamp01( charge + delta );
    }
}
