/*
 * Physics slider held by a fixed joint until the player interacts within 1.6 units. Start copies
 * the configurable joint set up on the body, deletes it and fixes the body. Opening rebuilds the
 * joint with rotation locked and the copied linear motions, limit, drives and target, then pushes
 * the body with an impulse. Closing sets the joint's target to zero and polls for up to 3 seconds
 * until the body is within 0.03 units of its start, then snaps it there and fixes it again. onOpen
 * and onClose fire at each change, and the highlighter's code swaps between open and close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DynamicSlider : Raycast
{
    public bool opened { get; private set; } = false;
    [SerializeField] float direction = 1;
    [SerializeField] bool disableCollOnOpen = true;
    [SerializeField] bool outline = false;

    private SingleCoroutine closeCorut;
    private SingleCoroutine triggerCorut;
    public UnityEvent onOpen;
    public UnityEvent onClose;
    [SerializeField] private VolumedAudio openSound;
    [SerializeField] private VolumedAudio closeSound;

    const float distance = 1.6f;
    [SerializeField] private Rigidbody rb;

    ItemDescriptor.Code openCode = new ItemDescriptor.Code(8799, "Interact");
    ItemDescriptor.Code closeCode = new ItemDescriptor.Code(8800, "Interact");
    [SerializeField] float interactForce;
    float force;
    Joint jnt;
    Quaternion stRot;
    Vector3 stPos;

    ItemHighlight highlighter;
    Player pl;
    ItemDescriptor.Code[] codes;
    Collider[] collids;
    SoftJointLimit limit;
    Vector3 connectedAnchor;
    Rigidbody rbConnected;
    Vector3 axis;
    Vector3 stAnchor;
    Vector3 invForward;
    CharacterController playerController;
    ConfigurableJointMotion xMotion;
    ConfigurableJointMotion yMotion;
    ConfigurableJointMotion zMotion;
    JointDrive xDrive;
    JointDrive yDrive;
    JointDrive zDrive;
    Vector3 targetPos;
    /// <summary>
    /// Interactions farther than 1.6 units are ignored; a valid one opens a closed slider and sends
    /// an open one back.
    /// </summary>
    public override void OnRaycast(float dist)
    {
        if (dist > distance) return;
        closeCorut.Reset();
        if (!opened)
        {
            Destroy(jnt);
            ConfigurableJoint j = rb.gameObject.AddComponent<ConfigurableJoint>();
            j.axis = axis;
            j.autoConfigureConnectedAnchor = false;
            j.connectedAnchor = connectedAnchor;
            j.connectedBody = rbConnected;
            j.xMotion = xMotion;
            j.yMotion = yMotion;
            j.zMotion = zMotion;
            // All three angular motions are locked so the body can only slide, whatever angular
            // settings the original joint had.
            j.angularZMotion = ConfigurableJointMotion.Locked;
            j.angularXMotion = ConfigurableJointMotion.Locked;
            j.angularYMotion = ConfigurableJointMotion.Locked;
            j.linearLimit = limit;
            j.targetPosition = targetPos;

            j.xDrive = xDrive;
            j.yDrive = yDrive;
            j.zDrive = zDrive;
            jnt = j;
            codes[0] = closeCode;
            highlighter.UpdateData(codes, CursorType.Take);
            opened = true;

            rb.transform.localRotation = stRot;
            rb.transform.localPosition = stPos;

            // The anchor is set after the body returns to its start pose, so each opening begins
            // from the closed position.
            j.anchor = stAnchor;
            rb.AddForce(direction * transform.forward * rb.mass * force, ForceMode.Impulse);
            onOpen.Invoke();
            if (disableCollOnOpen) Utils.Modify(collids, x => Physics.IgnoreCollision(playerController, x, true));
        }
        else
        {
            (jnt as ConfigurableJoint).targetPosition = Vector3.zero;
            // With the target at zero, the copied drives pull the body back if they have any
            // position spring, and CloseCheck waits up to 3 seconds for it to arrive.
            closeCorut.StartCoroutine(CloseCheck(3));
        }
    }
    /// <summary>
    /// Polls each frame for up to time seconds and tests only local position; if the test never
    /// passes, the slider stays open with its configurable joint.
    /// </summary>
    private IEnumerator CloseCheck(float time)
    {
        float timer = 0;
        while (timer < time)
        {
            yield return null;
            timer += Time.deltaTime;
            if ((stPos - rb.transform.localPosition).magnitude < 0.03f)
            {
                opened = false;
                codes[0] = openCode;
                highlighter.UpdateData(codes, CursorType.Take);

                // Snapping to the exact start pose makes the fixed joint hold the slider where it
                // began rather than where it stopped.
                rb.transform.localPosition = stPos;
                rb.transform.localRotation = stRot;

                Destroy(jnt);
                CreateFixedJoint();
                onClose.Invoke();
                // Collision with the player controller, turned off on opening, is restored only
                // here once the slider is closed.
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
    /// Needs a ConfigurableJoint on rb: its anchor, axis, linear motions, limit, drives and target
    /// are copied before it is destroyed and replaced with a fixed joint. An interactForce of 0.01
    /// or less falls back to 2.
    /// </summary>
    void Start()
    {
        playerController = Sing<Player>.get.controller;
        collids = rb.GetComponents<Collider>();
        invForward = -transform.forward;
        if (interactForce > 0.01f) force = interactForce;
        else force = 2;
        closeCorut = new SingleCoroutine(this);
        triggerCorut = new SingleCoroutine(this);
        codes = new ItemDescriptor.Code[] { openCode };
        pl = Sing<Player>.get;

        ConfigurableJoint j = rb.GetComponent<ConfigurableJoint>();
        stAnchor = j.anchor;
        connectedAnchor = j.connectedAnchor;
        j.autoConfigureConnectedAnchor = false;
        rbConnected = j.connectedBody;
        axis = j.axis;
        xMotion = j.xMotion;
        yMotion = j.yMotion;
        zMotion = j.zMotion;
        limit = j.linearLimit;
        xDrive = j.xDrive;
        yDrive = j.yDrive;
        zDrive = j.zDrive;
        targetPos = j.targetPosition;
        Destroy(j);
        CreateFixedJoint();


        stRot = rb.transform.localRotation;
        stPos = rb.transform.localPosition;

        highlighter = gameObject.AddComponent<ItemHighlight>();
        highlighter.outlined = outline;
        highlighter.SetData(distance, codes, CursorType.Take, manualtags);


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
