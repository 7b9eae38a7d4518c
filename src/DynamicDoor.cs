/*
 * Physics door held shut by a fixed joint until the player interacts within 1.6 units. Awake
 * copies the hinge joint set up on the door body, deletes it and fixes the body in place. Opening
 * rebuilds that hinge from the copy and pushes the door with an impulse. Closing pushes it back
 * and polls until it is within one degree of its start rotation, then fixes it again. The
 * highlighter's interaction code swaps between open and close, and onOpen and onClose fire at each
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class DynamicDoor : Door
{
    public bool opened { get; private set; } = false;
    public override bool actuallyClosed => !opened;
    [SerializeField] float direction = 1;
    [SerializeField] bool disableCollOnOpen = true;
    [SerializeField] bool invertClose = false;
    float closeInvert = 1;
    [SerializeField] bool outline = false;
    private Quaternion savedRot;
    private Vector3 savedPos;
    private SingleCoroutine closeCorut;
    private SingleCoroutine triggerCorut;
    public UnityEvent onOpen;
    public UnityEvent onClose;
    [SerializeField] private VolumedAudio openSound;
    [SerializeField] private VolumedAudio closeSound;

    const float distance = 1.6f;
    [SerializeField] private Rigidbody rb;

    [SerializeField] float interactForce;
    float force;

    ItemDescriptor.Code openCode = new ItemDescriptor.Code(8799, "Interact");
    ItemDescriptor.Code closeCode = new ItemDescriptor.Code(8800, "Interact");
    Joint jnt;
    Quaternion stRot;
    Vector3 stPos;

    ItemHighlight highlighter;
    Player pl;
    ItemDescriptor.Code[] codes;
    Collider[] collids;
    JointLimits limit;
    Vector3 connectedAnchor;
    Rigidbody rbConnected;
    Vector3 axis;
    Vector3 stAnchor;
    Vector3 invForward;
    CharacterController playerController;
    /// <summary>
    /// Saves the current pose and returns the door to its start pose while disabled; OnEnable puts
    /// the saved pose back through Utils.LateStart and skips this if the body is gone.
    /// </summary>
    void OnDisable()
    {
        savedRot = rb.transform.localRotation;
        savedPos = rb.transform.localPosition;
        rb.transform.localRotation = stRot;
        rb.transform.localPosition = stPos;
    }
    void OnEnable()
    {
        Utils.LateStart(3, () =>
        {
            if (rb == null) return;
            rb.transform.localRotation = savedRot;
            rb.transform.localPosition = savedPos;
        });
    }
    /// <summary>
    /// Interactions farther than 1.6 units are ignored; a valid one opens a closed door and pushes
    /// an open one shut.
    /// </summary>
    public override void OnRaycast(float dist)
    {
        if (dist > distance) return;
        closeCorut.Reset();
        if (!opened)
        {
            // The fixed joint gives way to a hinge rebuilt from the values Awake copied, since the
            // original hinge was destroyed there.
            Destroy(jnt);
            HingeJoint j = rb.gameObject.AddComponent<HingeJoint>();
            j.axis = axis;
            j.autoConfigureConnectedAnchor = false;
            j.connectedAnchor = connectedAnchor;
            j.connectedBody = rbConnected;
            j.useLimits = true;
            j.limits = limit;
            jnt = j;
            codes[0] = closeCode;
            highlighter.UpdateData(codes, CursorType.Take);
            opened = true;

            // The body returns to its start pose before the anchor is set and the impulse applied,
            // so each opening starts from the closed pose.
            rb.transform.localRotation = stRot;
            rb.transform.localPosition = stPos;

            j.anchor = stAnchor;
            rb.AddForce(direction * transform.forward * rb.mass * force, ForceMode.Impulse);
            onOpen.Invoke();
            // While the door is open the player controller passes through its colliders;
            // CloseCheck turns collision back on once the door is shut.
            if (disableCollOnOpen) Utils.Modify(collids, x => Physics.IgnoreCollision(playerController, x, true));
        }
        else
        {
            int ind = 0;

            // Picks the last axis component larger than 0.1 either way as the hinge axis; with axis
            // (0,1,0) or (0,-1,0) ind is 1 and the Y euler angle is read.
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(axis[i]) > 0.1f) ind = i;
            }
            // The closing push opposes the current swing: a positive angle about the hinge axis
            // relative to the start rotation gives sign -1, flipped again by invertClose, and the
            // impulse is twice the opening one.
            float sign = closeInvert * -Mathf.Sign(Utils.eulerRotation(Quaternion.Inverse(stRot) * rb.transform.localRotation)[ind]);
            rb.AddForce(transform.forward * sign * rb.mass * force * 2, ForceMode.Impulse);
            closeCorut.StartCoroutine(CloseCheck(3));
        }
    }
    /// <summary>
    /// Polls once per frame for up to time seconds; a door that never gets within one degree of its
    /// start rotation stays open with its hinge.
    /// </summary>
    private IEnumerator CloseCheck(float time)
    {
        float timer = 0;
        while (timer < time)
        {
            yield return null;
            timer += Time.deltaTime;
            if (Quaternion.Angle(rb.transform.localRotation, stRot) < 1)
            {
                opened = false;
                codes[0] = openCode;
                highlighter.UpdateData(codes, CursorType.Take);

                // Snapping to the exact start pose makes the fixed joint hold the door where it
                // began rather than where it came to rest.
                rb.transform.localPosition = stPos;
                rb.transform.localRotation = stRot;

                Destroy(jnt);
                CreateFixedJoint();
                onClose.Invoke();
                if (disableCollOnOpen) Utils.Modify(collids, x => Physics.IgnoreCollision(playerController, x, false));
                closeCorut.EndCoroutine();
                yield break;
            }
        }
        closeCorut.EndCoroutine();
    }

    private void CreateFixedJoint()
    {
        FixedJoint f = rb.gameObject.AddComponent<FixedJoint>();
        f.connectedBody = rbConnected;
        jnt = f;
    }
    /// <summary>
    /// Needs a HingeJoint on rb: its settings are copied and the joint destroyed, so the door
    /// begins closed and fixed. An interactForce of 0.01 or less falls back to 2.
    /// </summary>
    void Awake()
    {
        closeInvert = invertClose ? -1 : 1;
        playerController = Sing<Player>.get.controller;
        collids = rb.GetComponents<Collider>();
        invForward = -transform.forward;
        if (interactForce > 0.01f) force = interactForce;
        else force = 2;
        closeCorut = new SingleCoroutine(this);
        triggerCorut = new SingleCoroutine(this);
        codes = new ItemDescriptor.Code[] { openCode };
        pl = Sing<Player>.get;

        HingeJoint j = rb.GetComponent<HingeJoint>();
        stAnchor = j.anchor;
        connectedAnchor = j.connectedAnchor;
        j.autoConfigureConnectedAnchor = false;
        rbConnected = j.connectedBody;
        axis = j.axis;
        limit = j.limits;
        Destroy(j);
        CreateFixedJoint();

        stRot = rb.transform.localRotation;
        stPos = rb.transform.localPosition;
        highlighter = gameObject.AddComponent<ItemHighlight>();
        highlighter.outlined = outline;
        highlighter.SetData(distance, codes, CursorType.Take, manualtags);
        savedRot = rb.transform.localRotation;
        savedPos = rb.transform.localPosition;

        // Sounds are hooked up only when a clip is assigned, and they play through the player.
        if (openSound.clip != null)
        {
            onOpen.AddListener(() => { pl.PlaySound(openSound.clip, openSound.volume); });
        }
        if (closeSound.clip != null)
        {
            onClose.AddListener(() => { pl.PlaySound(closeSound.clip, closeSound.volume); });
        }

    }
}
