/*
 * Pours liquid from a held canister into an IFillable that the player aims at within 3 units while
 * holding the hit key. OnReceiveCommand raycasts for a target, and Request checks fill type,
 * remaining litres and the target's consent. The fill coroutine then runs under the player's
 * CustomAnimator: it opens the cap and tilts the canister from the hand pose to a pour pose over
 * the target or its funnel. It drains litres each frame through Fill and the function returned by
 * target.Open, then swings back to the hand. Releasing the key during the tilt or the pour ends it
 * early, and only litres is written to saves.
 */
using System.Collections;

using Club.Saves;

using Newtonsoft.Json;

using UnityEngine;

/// <summary>
/// OptIn serialization means only members marked JsonProperty, here litres alone, are written to
/// saves.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Canister : CommandReceiver, ISaveable
{
    public FillType filltype;

    public float maxLitres = 4f;
    [JsonProperty]
    public float litres = 4f;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField]
    private float fillSpeed = 0.25f;
    
    [SerializeField]
    private bool supportFunnel;
    /// <summary>
    /// Offset from the canister origin to its neck pivot (child 1), subtracted so the neck rather
    /// than the origin lands over the target.
    /// </summary>
    Vector3 neckToOrigin => fillpivot.position - transform.position;

    public override KeyCode[] kcodes => new KeyCode[]{Controls.MouseHit};
    public override string[] rTag => new string[0];

    Player pl;
    CustomAnimator animator;
    private Transform fillpivot;
    private ParticleSystem pourParticles;
    private AudioSource source;
    private AudioClip opencap, endpour, pouring;
    private ICap cap;
    private Item itm;
    public interface ICap
    {
        void OpenTank( bool state );
        bool isOpen {get;}
    }
    private Save.Saver m_saver;
    public Save.Saver saver => m_saver;
    void Awake()
    {
        // Fuel canisters start empty and every other fill type starts full, overriding the field
        // initializer of 4.
        if( filltype == FillType.Fuel )
        {
            litres = 0;
        }
        else
        {
            litres = maxLitres;
        }
        m_saver = new Save.Saver( this );
    }
    void Start()
    {
        opencap = Res<AudioClip>.Load("Sounds/opencap");
        endpour = Res<AudioClip>.Load("Sounds/endpour");
        pouring = Res<AudioClip>.Load("Sounds/pouring");
        source = GetComponent<AudioSource>();
        itm = GetComponent<Item>();
        // Searches inactive children too; without an ICap child, a Cap is built from the child
        // named "cap".
        cap = GetComponentInChildren(typeof(ICap), true) as ICap;
        if( cap == null )
            cap = new Cap(GetComponent<MeshFilter>(), itm.getId, Cap.Tag.Item, transform.Find("cap").gameObject);
        cap.OpenTank(false);
        pl = Sing<Player>.get;
        animator = new CustomAnimator( this, pl);
        // Child order is load-bearing: index 1 must be the pour pivot and index 2 must carry the
        // ParticleSystem.
        fillpivot = transform.GetChild(1);
        pourParticles = transform.GetChild(2).GetComponent<ParticleSystem>();
        pourParticles.gameObject.SetActive(false);
    }
    public override void OnReceiveCommand(string tag, object source, object arg)
    {
    }
    /// <summary>
    /// A fill-type mismatch fails silently, while low litres or a refusal from filler.Request shows
    /// an error only when notify is set.
    /// </summary>
    bool Request( IFillable filler, bool notify )
    {
        if( filltype != filler.fillType )
        {
            return false;
        }
        if( litres < 0.01f )
        {
            if( notify ) Sing<ErrorHandler>.get.ShowError( 8809 );
            return false;
        }
        if( filler.Request() )
            {
                return true;
            }
            else
            {
                if( notify ) Sing<ErrorHandler>.get.ShowError( 8810 );
                return false;
            }
    }
    /// <summary>
    /// The request is clamped to the remaining litres, so asking for 0.004 with 0.002 left offers
    /// 0.002, and litres drops only if fill_func accepts the amount. Under 0.01 litres counts as
    /// empty.
    /// </summary>
    bool Fill( float val, System.Func<float, bool> fill_func, bool notify)
    {
        if( litres < 0.01f )
        {
            if( notify ) Sing<ErrorHandler>.get.ShowError( 8809 );
            return false;
        }

        float fill_val = Mathf.Clamp( val, 0, litres);
        if( fill_func( fill_val ) )
        {
            litres -= fill_val;
            return true;
        }
        else
        {
            if( notify ) Sing<ErrorHandler>.get.ShowError( 8810 );
            return false;
        }
    }
    private IEnumerator fill(IFillable target, SingleCoroutine corut)
    {
        // The funnel pivot is used only when the target's funnel is valid and this canister
        // supports funnels; otherwise the target's own transform is used.
        Transform pivot = target.funnel.valid & supportFunnel ? target.funnel.pivot : target.transform;
        Vector3 pourPosition()
        {
            // Pushes the origin back by 1.3 times the neck offset, so the neck sits just past the
            // pivot, and raises it 0.09 along the pivot's up.
            return pivot.position - neckToOrigin * 1.3f + pivot.up * 0.09f;
        }
        Quaternion pourRotation()
        {
            // The up axis leans halfway between the camera's flattened right and world up, then is
            // negated, so the canister tips sideways relative to the view.
            Vector3 ur = -Vector3.Lerp(Vector3.ProjectOnPlane(pl.cam.transform.right, Vector3.up), Vector3.up, 0.5f);
            Vector3 fw = Vector3.ProjectOnPlane(-pl.cam.transform.forward, pivot.up);
            return Quaternion.LookRotation(fw, ur);
        }
        source.PlayOneShot(opencap, 0.7f);
        cap.OpenTank(true);
        yield return new WaitForSeconds(0.04f);
        GlobalLoader ld = Sing<GlobalLoader>.get;
        float timer = 0;
        float period = 0.35f;
        float delta = 0;
        yield return null;
        bool interrupted = false;
        // Tilt phase lasting 0.35 s: position is eased by curve and rotation is linear, and
        // particles start once the tilt passes 95%.
        while(timer < period)
        {
            // Letting go aborts the tilt, and interrupted then skips the pour loop entirely.
            if(!Input.GetKey(Controls.MouseHit))
            {
                interrupted = true;
                pourParticles.Stop();
                pourParticles.gameObject.SetActive(false);
                break;
            }
            timer += Time.deltaTime;
            delta = timer / period;
            transform.position = Vector3.Lerp( itm.transform.parent.TransformPoint( itm.handPos ), pourPosition(), curve.Evaluate(delta) );
            transform.rotation = Quaternion.Lerp(itm.transform.parent.rotation * Quaternion.Euler(itm.handrot), pourRotation(), delta);
            if( delta > 0.95f && !pourParticles.isPlaying )
            {
                pourParticles.gameObject.SetActive(true);
                pourParticles.Play();
            }
            yield return null;
        }

        if( !interrupted )
        {
            transform.position = pourPosition();
            transform.rotation = pourRotation();
        }
        // Open and the End call below run on every path, including after an interrupted tilt.
        System.Func<float, bool> func = target.Open(supportFunnel);
        source.clip = pouring;
        source.loop = true;
        source.Play();
        DataShower dataShower = Sing<DataShower>.get;
        PoilDescriptor pourLabel = dataShower.ShowLabel<PoilDescriptor>( this );
        // Each frame offers deltaTime * fillSpeed litres; at 0.25 L/s a 60 fps frame offers about
        // 0.004 L. The loop ends once the canister is empty or the target refuses, and pours nothing
        // after an interrupted tilt.
        while(!interrupted && Fill( Time.deltaTime * fillSpeed, func, false ))
        {
            if(!Input.GetKey(Controls.MouseHit))
            {
                target.End();
                break;
            }
            pourLabel.UpdateLabel( this, target);
            transform.position = pourPosition();
            transform.rotation = pourRotation();
            yield return null;
        }
        // Cleanup shared by every exit from the pour: the label is hidden, the looping audio is
        // stopped and the Filling busy state is freed.
        dataShower.HideLabel( this, -1);
        source.clip = null;
        source.loop = false;
        source.Stop();
        target.End();
        pl.busier.Free( ItemBusy.Filling );

        timer = 0f;
        period = 0.35f;
        // A pooled transform snapshots the pour position as the start of the return swing and is
        // handed back to the loader at the end.
        DynamicTransform dyn = ld.GetDynamicTransform( transform.position );
        Quaternion rt = transform.rotation;
        pourParticles.Stop();
        if( !interrupted )
            source.PlayOneShot( endpour );
        if( interrupted )
        {
            // Starts the return partway so the swing takes only the remaining share. If the
            // canister is 0.7 of the hand-to-pivot distance away from the pivot, timer starts at
            // 0.245 s and 0.105 s of swing remain.
            timer = (pivot.position - transform.position).magnitude / ( pivot.position - transform.parent.TransformPoint( itm.handPos )).magnitude * period;
        }
        while(timer < period)
        {
            timer += Time.deltaTime;
            delta = timer / period;
            transform.position = Vector3.Lerp( dyn.position, itm.transform.parent.TransformPoint( itm.handPos ), curve.Evaluate(delta) );
            transform.rotation = Quaternion.Lerp(rt, itm.transform.parent.rotation * Quaternion.Euler(itm.handrot), delta);
            yield return null;
        }
        // Snaps exactly to the hand pose in local space, because the last lerp frame is not
        // guaranteed to land on it.
        transform.localPosition = itm.handPos;
        transform.localEulerAngles = itm.handrot;
        ld.ReturnDynamicTransform(dyn);
        corut.EndCoroutine();
    }
    /// <summary>
    /// Hides the pour label if the canister is disabled mid-pour; the null check covers a missing
    /// DataShower.
    /// </summary>
    void OnDisable()
    {
        DataShower dataShower = Sing<DataShower>.get;
        if( dataShower != null)
        {
            dataShower.HideLabel( this, -1);
        }
    }
    public override void OnReceiveCommand(KeyCode code, object src, object arg)
    {
        // The callback passed to Animate closes the cap and hides particles, and ItemBusy.Filling
        // marks the player busy until fill frees it.
        if( pl.PushCast( out RaycastHit hit, 3))
        {
            if( hit.transform.GetComponent( typeof( IFillable ) ) is IFillable fillable )
            {
                if( Request( fillable, true))
                {
                    animator.Animate( fill( fillable, animator.coruter), () => { pourParticles.gameObject.SetActive(false); cap.OpenTank(false); }, new ItemBusy[]{ItemBusy.Filling});
                }
            }
        }
    }
}
