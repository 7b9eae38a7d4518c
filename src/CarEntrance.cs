/*
 * Lets the player enter the car through a door: each physics step, if the door is open, the
 * player's body centre is within radius of center, and the player walks along enterVector at speed
 * 0.1 or more, it calls CarInner.Enter with this salon.
 */
using UnityEngine;
public class CarEntrance : MonoBehaviour
{
    public Transform exitPoint;
    public Vector3 enterVector;
    public CarSalon salon;
    public Door door;
    public Collider coll;
    public float radius;
    public Vector3 center;
    /// <summary>
    /// This entrance's position projected into salon space and lifted to the salon's addHeight.
    /// </summary>
    public Vector3 rearpos => salon.transform.InverseTransformPoint(transform.position) is Vector3 pos ? salon.transform.TransformPoint(new Vector3(pos.x, salon.addHeight, pos.z)) : default;
    void Start()
    {
        coll = GetComponent<Collider>();
        pl = Sing<Player>.get;
        Utils.LateStart( 1, () => inner = pl.GetComponent<CarInner>() );
    }
    Player pl;
    CarInner inner;
    public bool closed => door.actuallyClosed;
    void FixedUpdate()
    {
        // A negative dot product means the player is walking away from the door, so no entry
        // happens.
        if( closed || (pl.transform.position + Vector3.up * (pl.controller.height / 2) - (transform.position + center)).magnitude > radius || Vector3.Dot( inner.target.wDirection.normalized, transform.TransformVector(enterVector).normalized ) < 0 || inner.target.wDirection.magnitude < 0.1f )
            return;
        inner.Enter(salon, this);
    }
}
