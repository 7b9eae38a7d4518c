/*
 * Checks player interaction with items, a room switch, dynamic doors and sliders, a floating
 * progress bar and the error message handler. Each test builds its objects with the Scene helpers,
 * aims with Look, presses Controls keys and steps frames. It then reads state, prompts and
 * recorded sounds. Leaf builds the shared hinged or sliding body, and Recorder logs the commands
 * an item receives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InteractionTests : Scene
{
    /// <summary>
    /// Listens for the four transport tags and Mouse0, logging each command by its tag or key name
    /// in arrival order.
    /// </summary>
    class Recorder : CommandReceiver
    {
        public List<string> got = new List<string>();
        public override KeyCode[] kcodes => new[] { KeyCode.Mouse0 };
        public override string[] rTag => new[] { "attach", "unattach", "transport", "detransport" };
        public override void OnReceiveCommand(string tag, object source, object arg) => got.Add(tag);
        public override void OnReceiveCommand(KeyCode code, object source, object arg) => got.Add(code.ToString());
    }

    [Fact]
    public void ItemIsTakenIntoTheHandAndPutDownWithItsTags()
    {
        var pl = MakePlayer();
        var cup = Box("cup", Vector3.one * 0.2f, new Vector3(0, 0.7f, 1.5f));
        cup.gameObject.AddComponent<BoxCollider>();
        var rb = cup.gameObject.AddComponent<Rigidbody>();
        var item = cup.gameObject.AddComponent<Item>();
        var recorder = cup.gameObject.AddComponent<Recorder>();

        // Taking the cup parents it to the camera at handPos and makes the body kinematic and the
        // item busy.
        Look(pl, cup.transform.position);
        Press(Controls.Interact);
        Assert.Same(item, pl.GetCurrentItem());
        Assert.Same(pl.cam.transform, cup.transform.parent);
        Assert.Equal(item.handPos, cup.transform.localPosition);
        Assert.True(rb.isKinematic && item.busy);
        // Pressed while the cup is held, MouseHit reaches the item as Mouse0.
        Press(Controls.MouseHit);

        // Aiming behind and pressing Interact drops the cup at the camera focus 1 ahead and clears
        // kinematic and busy.
        Look(pl, new Vector3(0, 0.7f, -5));
        Press(Controls.Interact);
        Assert.Null(pl.GetCurrentItem());
        Assert.Null(cup.transform.parent);
        Near(pl.GetCameraFocusPosition(1f), cup.transform.position);
        Assert.False(rb.isKinematic || item.busy);
        // Taking sends attach before transport, and dropping undoes them in reverse, detransport
        // then unattach.
        Assert.Equal(new[] { "attach", "transport", "Mouse0", "detransport", "unattach" }, recorder.got);
    }

    [Fact]
    public void RoomSwitchTurnsTheLightOnAndOffWithinItsDistance()
    {
        var pl = MakePlayer();
        var go = Make("switch", new Vector3(0, 0.7f, 1.2f));
        go.SetActive(false);
        go.AddComponent<MeshFilter>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        var sw = go.AddComponent<RoomSwitch>();
        var light = Make("lamp").AddComponent<Light>();
        Mesh on = Mesh(Vector3.one), off = Mesh(Vector3.one);
        var click = new AudioClip();
        Set(sw, "light", light);
        Set(sw, "onState", on);
        Set(sw, "offState", off);
        Set(sw, "onSound", click);
        go.SetActive(true);

        Look(pl, go.transform.position);
        // Within reach the prompt offers to switch on. A press lights the lamp, shows the on mesh
        // and plays the click at 0.18 through the player's source.
        Assert.Equal("[Interact] switch on", pl.prompt);
        Press(Controls.Interact);
        Assert.True(light.enabled);
        Assert.Same(on, go.GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal((click, 0.18f), pl.GetComponent<AudioSource>().shots[0]);
        Assert.Equal("[Interact] switch off", pl.prompt);
        Press(Controls.Interact);
        Assert.False(light.enabled);
        Assert.Same(off, go.GetComponent<MeshFilter>().sharedMesh);

        // From z -1 the switch at z 1.2 gives no prompt and ignores Interact.
        pl.transform.position = new Vector3(0, 0, -1);
        Look(pl, go.transform.position);
        Assert.Null(pl.prompt);
        Press(Controls.Interact);
        Assert.False(light.enabled);
    }

    /// <summary>
    /// Only the type of the passed joint is used: a fresh joint of that type is added, configured
    /// and connected to a body on a separate frame object. Hinges get limits of 0 to 90, and
    /// configurable joints a linear limit of 0.4. The object is returned inactive so the caller can
    /// add its component first.
    /// </summary>
    GameObject Leaf(Joint authored, out Rigidbody rb)
    {
        var go = Make("door", new Vector3(0, 0.7f, 1.2f));
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        rb = go.AddComponent<Rigidbody>();
        rb.mass = 20;
        var jnt = (Joint)go.AddComponent(authored.GetType());
        jnt.axis = Vector3.up;
        jnt.anchor = new Vector3(0.5f, 0, 0);
        jnt.connectedBody = Make("frame").AddComponent<Rigidbody>();
        if (jnt is HingeJoint h) h.limits = new JointLimits { min = 0, max = 90 };
        if (jnt is ConfigurableJoint c) c.linearLimit = new SoftJointLimit { limit = 0.4f };
        return go;
    }

    [Fact]
    public void DynamicDoorOpensOnItsHingeAndLocksWhenBack()
    {
        var pl = MakePlayer();
        var go = Leaf(new HingeJoint(), out var rb);
        var door = go.AddComponent<DynamicDoor>();
        Set(door, "rb", rb);
        int opened = 0, closed = 0;
        door.onOpen.AddListener(() => opened++);
        door.onClose.AddListener(() => closed++);
        go.SetActive(true);
        Look(pl, go.transform.position);
        // Three frames let the door lock itself closed with a FixedJoint.
        Frames(3);
        Assert.NotNull(go.GetComponent<FixedJoint>());
        Assert.True(door.actuallyClosed);

        // Opening removes the FixedJoint and keeps the hinge as Leaf set it. It also sets the
        // velocity to 2 forward, fires onOpen once and stops the player colliding with the door.
        Press(Controls.Interact);
        var hinge = go.GetComponent<HingeJoint>();
        Assert.Null(go.GetComponent<FixedJoint>());
        Assert.Equal(Vector3.up, hinge.axis);
        Assert.Equal(90f, hinge.limits.max);
        Assert.Equal(new Vector3(0.5f, 0, 0), hinge.anchor);
        Assert.Equal(Vector3.forward * 2, rb.velocity);
        Assert.True(opened == 1 && !door.actuallyClosed);
        Assert.Equal("[Interact] close", pl.prompt);
        Assert.True(Physics.GetIgnoreCollision(pl.controller, go.GetComponent<Collider>()));

        // At 40 degrees a close press alone does not mark the door closed. At 0.5 degrees it
        // counts as shut within two frames, swaps the hinge for a FixedJoint, shows the open
        // prompt and restores collisions.
        go.transform.localRotation = Quaternion.Euler(0, 40, 0);
        Press(Controls.Interact);
        Assert.False(door.actuallyClosed);
        go.transform.localRotation = Quaternion.Euler(0, 0.5f, 0);
        Frames(2);
        Assert.True(closed == 1 && door.actuallyClosed);
        Assert.NotNull(go.GetComponent<FixedJoint>());
        Assert.Null(go.GetComponent<HingeJoint>());
        Assert.Equal("[Interact] open", pl.prompt);
        Assert.False(Physics.GetIgnoreCollision(pl.controller, go.GetComponent<Collider>()));
    }

    [Fact]
    public void DynamicDoorOnADownwardHingeIsPushedShut()
    {
        var pl = MakePlayer();
        var go = Leaf(new HingeJoint(), out var rb);
        // The axis is flipped downward before the door starts.
        go.GetComponent<HingeJoint>().axis = Vector3.down;
        var door = go.AddComponent<DynamicDoor>();
        Set(door, "rb", rb);
        go.SetActive(true);
        Look(pl, go.transform.position);
        Press(Controls.Interact);
        // With the door at -40 degrees and its body stopped, a close press is expected to set the
        // velocity near 4 along the door's forward.
        go.transform.localRotation = Quaternion.Euler(0, -40, 0);
        rb.velocity = default;
        Press(Controls.Interact);
        Near(go.transform.forward * 4, rb.velocity);
    }

    [Fact]
    public void DynamicSliderSlidesOutAndLocksWhenBack()
    {
        var pl = MakePlayer();
        var go = Leaf(new ConfigurableJoint(), out var rb);
        var slider = go.AddComponent<DynamicSlider>();
        Set(slider, "rb", rb);
        int closed = 0;
        slider.onClose.AddListener(() => closed++);
        go.SetActive(true);
        Look(pl, go.transform.position);

        // Opening the slider keeps its 0.4 linear limit and locks angular Y motion.
        Press(Controls.Interact);
        var joint = go.GetComponent<ConfigurableJoint>();
        Assert.Equal(0.4f, joint.linearLimit.limit);
        Assert.Equal(ConfigurableJointMotion.Locked, joint.angularYMotion);
        Assert.True(slider.opened);
        // At 0.3 out, a press leaves it open. Once it is pushed back to within 0.01 of home, it
        // closes within two frames, fires onClose, snaps to its exact start and locks with a
        // FixedJoint.
        go.transform.position += Vector3.back * 0.3f;
        Press(Controls.Interact);
        Assert.True(slider.opened);
        go.transform.position -= Vector3.back * 0.29f;
        Frames(2);
        Assert.False(slider.opened);
        Assert.Equal(1, closed);
        Assert.Equal(new Vector3(0, 0.7f, 1.2f), go.transform.position);
        Assert.NotNull(go.GetComponent<FixedJoint>());
    }

    [Fact]
    public void FloatingBarTakesItsProgressFromTheLeftButton()
    {
        MakePlayer();
        var go = new GameObject("bar", typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(20, 200);
        var image = go.AddComponent<Image>();
        go.SetActive(false);
        var bar = go.AddComponent<FloatingBar>();
        Set(bar, "imag", image);
        go.SetActive(true);
        float changed = -1;
        bar.onChange.AddListener(x => changed = x);

        // The bar is 200 high with the default centred pivot, so pointer y 50 gives (50 + 100) /
        // 200 = 0.75 and y -50 gives 0.25.
        var e = new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = new Vector2(0, 50) };
        bar.OnPointerDown(e);
        // Progress, fill amount and the onChange value all carry the same number.
        Assert.Equal(0.75f, bar.progress);
        Assert.Equal(0.75f, image.fillAmount);
        Assert.Equal(0.75f, changed);
        e.position = new Vector2(0, -50);
        bar.OnDrag(e);
        Assert.Equal(0.25f, bar.progress);
        // Right-button drags and presses are ignored, so the last value of 0.25 stays.
        e.button = PointerEventData.InputButton.Right;
        e.position = Vector2.zero;
        bar.OnDrag(e);
        bar.OnPointerDown(e);
        Assert.Equal(0.25f, changed);
    }

    [Fact]
    public void ErrorHandlerShowsFadesQueuesAndDrops()
    {
        var go = new GameObject("message", typeof(RectTransform));
        var text = go.AddComponent<Text>();
        var handler = go.AddComponent<ErrorHandler>();

        // A message given by id is shown at once. A queued one waits, and a non-queued one sent
        // while a message is showing is dropped.
        handler.ShowError(5100, ErrorType.Negative);
        handler.ShowError("queued", ErrorType.Positive, true);
        handler.ShowError("dropped", ErrorType.Neutral, false);
        Frames(10);
        Assert.Equal("There is no room left on the counter", text.text);
        // Negative messages show in a red tint, positive ones in green.
        Assert.Equal(new Color(1f, 0.6f, 0.6f), text.color);
        // The first message ends within 120 frames, and the queued one replaces it.
        Frames(110);
        Assert.Equal("queued", text.text);
        Assert.Equal(new Color(0.6f, 1f, 0.6f), text.color);
        // After 120 more frames the message has faded to zero alpha but still holds its text.
        Frames(120);
        Assert.Equal("queued", text.text);
        Assert.Equal(0f, text.color.a);
        // Once the handler is idle, a non-queued message is shown at once.
        handler.ShowError("next", ErrorType.Neutral, false);
        Assert.Equal("next", text.text);
    }
}
