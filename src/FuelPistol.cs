/*
 * A fuel nozzle the player carries by holding the mouse button on it. During the cast it follows
 * the camera focus point. When its tip touches an open fuel IFillable, it is joined to that body
 * with a FixedJoint and the station starts filling. Touching its own hook collider docks it home.
 * A GlobalLoader updater detaches it when the fillable closes or the nozzle gets more than 6 units
 * from the station, and clicking an attached nozzle detaches it too. Initialize must supply the
 * GasStation first.
 */
using System;
using UnityEngine;

public class FuelPistol:Raycast {
    Player pl;
    GlobalLoader loader;
    ItemHighlight highlighter;
    [SerializeField]
    AudioClip connectSound;
    [SerializeField]
    AudioClip limitSound;
    [SerializeField]
    AudioClip disconnectSound;
    [SerializeField]
    Transform checkPivot;
    [SerializeField]
    Transform endPivot;
    [SerializeField]
    Collider homeCheck;

    AudioSource source;

    Rigidbody rb;
    Quaternion startrot;
    float distance=2.3f;
    bool active=true;
    public bool attached=false;
    bool clicked=false;

    /// <summary>
    /// A held item carrying this component type blocks grabbing the nozzle.
    /// </summary>
    static Type receiverType=typeof(CommandReceiver);

    [NonSerialized]
    public IFillable currFill;
    Collider selfcollid;
    GasStation station;

    public void Initialize(GasStation station) {
        this.station=station;
    }

    void Start() {
        // The hook is put on the fillables' layer so the overlap sphere finds it alongside them.
        homeCheck.gameObject.layer=Fillable.layer;
        source=GetComponent<AudioSource>();
        selfcollid=GetComponent<Collider>();
        startrot=transform.rotation;
        rb=GetComponent<Rigidbody>();
        pl=Sing<Player>.get;
        loader=Sing<GlobalLoader>.get;
        highlighter=gameObject.AddComponent<ItemHighlight>();
        highlighter.outlined=false;
        highlighter.SetData(distance,new ItemDescriptor.Code[] { },CursorType.Default,manualtags);
        highlighter.AddConditionedData(8820,new ItemDescriptor.Code[] { new ItemDescriptor.Code(8820,"MouseHit") },x => {
            return Condition();
        });

        // The nozzle redocks whenever its cell is shown again. AttachHome returns at once if the
        // nozzle is already attached.
        GetComponentInParent<CellLOD>().onShow+=state => {
            if (state) {
                AttachHome();
            }
        };
        AttachHome();
    }
    bool change=true;

    public void LimitSound() {
        source.PlayOneShot(limitSound,0.7f);
    }

    bool Condition() {
        Item item=pl.GetCurrentItem();
        return item==null||item.GetComponent(receiverType)==null;
    }

    public override void OnRaycast(float dist) {
    }

    void AttachHome() {
        if (attached) return;
        source.PlayOneShot(connectSound,0.3f);
        // While attached, the collider is a trigger, so it makes no physical contacts.
        selfcollid.isTrigger=true;
        currFill=null;
        lastFill=homeCheck.transform;
        rb.velocity=Vector3.zero;
        rb.transform.rotation=homeCheck.transform.rotation;
        // Moves the body by the gap between checkPivot and the body's own position. This puts
        // checkPivot, not the transform origin, on the hook.
        rb.transform.position=homeCheck.transform.position-(checkPivot.transform.position-rb.transform.position);
        attached=true;
        if ((jnt=GetComponent<FixedJoint>())==null) jnt=gameObject.AddComponent<FixedJoint>();
        jnt.connectedBody=homeCheck.attachedRigidbody;
    }

    void Attach(IFillable fl) {
        if (attached) return;
        source.PlayOneShot(connectSound,0.3f);
        if ((jnt=GetComponent<FixedJoint>())==null) jnt=gameObject.AddComponent<FixedJoint>();
        currFill=fl;
        station.StartFill();
        lastFill=fl.transform;
        selfcollid.isTrigger=true;
        rb.velocity=Vector3.zero;
        rb.transform.position=fl.transform.position-(checkPivot.transform.position-rb.transform.position);
        attached=true;
        jnt.connectedBody=fl.rb;
        // The callback returns false while the link holds: there is a fillable, it is still
        // attached and open, and it is within 6 units of the station. Once any of these fails, the
        // callback nudges the nozzle 0.3 along the fillable's right axis, detaches it and returns
        // true.
        loader.Updater(() => {
            if (currFill!=null&&attached&&!currFill.isClosed&&(station.transform.position-transform.position).magnitude<=6f) {
                return false;
            }
            if (currFill!=null) rb.transform.position+=currFill.transform.right*0.3f;
            UnAttach();
            return true;
        });
    }
    void UnAttach() {
        if (!attached) return;
        source.PlayOneShot(disconnectSound,0.3f);
        if (jnt!=null) Destroy(jnt);
        selfcollid.isTrigger=false;
        attached=false;
        station.EndFill();
        currFill=null;
    }

    Collider[] results=new Collider[4];
    FixedJoint jnt;
    Transform lastFill;
    Vector3 vel;
    Quaternion rot;

    public override void DuringCast(float dist) {
         
        Vector3 point=pl.GetCameraFocusPosition(1.2f);
        base.DuringCast(dist);
        // clicked latches a fresh press. Holding the button down without a press during this cast
        // never grabs the nozzle.
        clicked|=Input.GetKeyDown(Controls.MouseHit);
        if (dist>distance||!Condition()||!Input.GetKey(Controls.MouseHit)||!clicked) {
            EndRaycast(0f);
            return;
        }
        if (attached) {
            UnAttach();
            return;
        }
        // Past 6 units from the station, the nozzle is pulled back to within 4 units of it and
        // released.
        if ((station.transform.position-point).magnitude>6f) {
            transform.position=station.transform.position+Vector3.ClampMagnitude(transform.position-station.transform.position,4f);
            EndRaycast(0f);
            return;
        }
        // Gravity is switched off only on the first frame of carrying.
        if (!active) {
            rb.useGravity=false;
        }
        change=true;
        rb.position=point;
        rb.rotation=pl.cam.transform.rotation*startrot*Quaternion.Euler(0f,90f,20f);
        active=true;
        // lastFill blocks reattaching to the body just left until the tip is more than 0.4 away
        // from it. Without this, a detached nozzle would snap straight back.
        if (lastFill!=null&&(lastFill.transform.position-endPivot.position).magnitude>0.4f) {
            lastFill=null;
        }
        int count;
        // Radius 0.2 around the tip, the fillables' layer only. At most 4 colliders are checked,
        // which is the size of results.
        if ((count=Physics.OverlapSphereNonAlloc(endPivot.transform.position,0.2f,results,1<<Fillable.layer))>0) {
            IFillable fl;
            for (int i=0;i<count;i++) {
                // Docking home is allowed only once lastFill has been cleared.
                if (results[i]==homeCheck&&lastFill==null) {
                    EndRaycast(0f);
                    lastFill=homeCheck.transform;
                    AttachHome();
                    return;
                }
                if ((fl=results[i].GetComponent(typeof(IFillable)) as IFillable)!=null&&fl.fillType==FillType.Fuel&&!fl.isClosed&&lastFill==null) {
                    EndRaycast(0f);
                    Attach(fl);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Restores gravity and clears the latch, so the next grab needs a new press.
    /// </summary>
    public override void EndRaycast(float dist) {
        base.EndRaycast(dist);
        if (active) {
            rb.useGravity=true;
        }
        clicked=false;
        active=false;
    }
}
