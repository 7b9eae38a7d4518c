/*
 * Moves a seated driver along the line between the left and right entrances in salon space,
 * raising them by the inout curve. The driver is ejected through whichever entrance they push
 * past. EnterSeat and RejectSeat allow one driver at a time, and they fail if no enterSeat is
 * assigned.
 */
using UnityEngine;

public class CarSalon : MonoBehaviour
{
    public CarEntrance left, right;
    Vector3 stpoint, epoint;
    Vector3 mainvec;
    public AnimationCurve inout;
    public AnimationCurve inCurve, outCurve;
    public Transform enterSeat;
    [HideInInspector]
    public ScrCarController car;
    private ICarDriver currentDriver;
    /// <summary>
    /// A closed door clamps the seat position 0.2 from that end, so the 0.01 and 0.99 ejection
    /// thresholds in Move can't be reached on that side.
    /// </summary>
    private float inrange => left.closed ? 0.2f : 0;
    private float outrange => right.closed ? 0.8f : 1;
    public bool saddled => currentDriver != null;
    public int IntSaddled => saddled ? 1 : 0;
    public float addHeight => 1.15f;
    void Start()
    {
        car = GetComponentInParent<ScrCarController>();
        left.salon = this;
        right.salon = this;
        stpoint = transform.InverseTransformPoint( left.transform.position );
        epoint = transform.InverseTransformPoint( right.transform.position );
        mainvec = epoint - stpoint;
    }
    public Vector3 GetPosition(float height, Vector3 bcenter, Vector3 exitpoint)
    {
        // Offsets the exit point up by half the body height, minus the body's centre offset; for
        // example, height 2 with a zero centre places the object 1 unit above the exit point.
        return exitpoint + Vector3.up * (height / 2) - bcenter;
    }
    public bool EnterSeat( ICarDriver driver )
    {
        if( enterSeat == null || currentDriver != null ) return false;
        currentDriver = driver;
        return true;
    }
    public bool RejectSeat(ICarDriver driver)
    {
        // Only the driver currently seated can leave the seat.
        if( enterSeat == null || currentDriver != driver) return false;
        currentDriver = null;
        return true;
    }
    public Vector3 Move(ICarDriver self, Vector3 potential, Vector3 direction)
    {
        // Signed speed along the seat line, positive toward the right entrance.
        float shift = Vector3.Dot( transform.InverseTransformDirection(direction.normalized), mainvec.normalized) * direction.magnitude;
        Vector3 projected = transform.InverseTransformPoint( potential ) - stpoint;
        projected = Vector3.Project( projected, mainvec);
        // Points behind the left entrance are treated as position 0.
        if( Vector3.Dot(projected, mainvec) < 0) projected = default;
        float pos = projected.magnitude / mainvec.magnitude;
        // Pushing past either end ejects the driver through that side's entrance.
        if( shift > 0 && pos > 0.99f)
        {
            self.RejectCar( this, right );
            return default;
        }
        if( shift < 0 && pos < 0.01f)
        {
            self.RejectCar( this, left );
            return default;
        }
        // Example: pos 0.5, shift 1 and deltaTime 0.02 give 0.52, kept within the door-dependent
        // range.
        pos = Mathf.Clamp( pos + shift * Time.deltaTime, inrange, outrange);
        float height = inout.Evaluate(pos);
        Vector3 newPos = stpoint + mainvec * pos;
        // Height eases from the left entrance's local y up to addHeight according to the inout
        // curve.
        newPos.y = Mathf.Lerp( stpoint.y, addHeight, height);
        return newPos;
    }
}
