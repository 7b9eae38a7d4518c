/*
 * Animates dashboard needles from the car's relative readings, each needle turning about local Z
 * from the rest rotation captured in Start. The clock hand updates in FixedUpdate, and the other
 * needles ease toward their targets in Update.
 */
using UnityEngine;

public class CarDashboard : MonoBehaviour
{
    ScrCarController car;
    public Transform speedarrow;
    public Transform fuelarrow;
    public Transform oilarrow;
    public Transform timearrow;
    public Transform temparrow;
    Quaternion sp, fl, oil, time, temp;
    DayCycle cycle;
    public float speedMaxAngle = 270;
    public float smallMaxAngle = 100;
    void Start()
    {
        car = GetComponent<ScrCarController>();
        sp = speedarrow.localRotation;
        fl = fuelarrow.localRotation;
        oil = oilarrow.localRotation;
        time = timearrow.localRotation;
        temp = temparrow.localRotation;
        cycle = Sing<DayCycle>.get;
    }
    void FixedUpdate()
    {
        // 720 degrees per full relativeTime turns the hand twice per day cycle.
        timearrow.localRotation = time * Quaternion.Euler(0, 0, -cycle.relativeTime * 720 );
    }
    void Update()
    {
        // The target angle is 359 minus the reading times the sweep, multiplied by IntIsWorking so
        // the needles return to rest when the engine is off. For example, RelativeSpeed 0.5 with a
        // 270 sweep targets 224. The current angle is read relative to the rest rotation, and
        // MoveTowards caps movement at 100 degrees per second.
        speedarrow.localRotation = sp * Quaternion.Euler(0, 0, Mathf.MoveTowards((Quaternion.Inverse(sp) * speedarrow.localRotation).eulerAngles.z, 359 - car.RelativeSpeed * speedMaxAngle*car.IntIsWorking, Time.deltaTime * 100));
        oilarrow.localRotation = oil * Quaternion.Euler(0, 0, Mathf.MoveTowards((Quaternion.Inverse(oil) * oilarrow.localRotation).eulerAngles.z, 359f - car.RelativeOil * smallMaxAngle * car.IntIsWorking, Time.deltaTime * 100));
        fuelarrow.localRotation = fl *  Quaternion.Euler(0, 0, Mathf.MoveTowards((Quaternion.Inverse(fl) * fuelarrow.localRotation).eulerAngles.z, 359f - car.RelativeFuel * smallMaxAngle * car.IntIsWorking, Time.deltaTime * 100));
        temparrow.localRotation = temp * Quaternion.Euler(0, 0, Mathf.MoveTowards((Quaternion.Inverse(temp) * temparrow.localRotation).eulerAngles.z, 359f - car.RelativeTemperature * smallMaxAngle * car.IntIsWorking, Time.deltaTime * 100));
    }
}
