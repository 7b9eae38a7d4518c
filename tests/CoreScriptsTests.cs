/*
 * Checks core helpers against the scene's simulated frames. The helpers are scene transfer data
 * that is read once, a coroutine runner that allows one coroutine at a time, bin packing of boxes
 * into a bounded area, spring legs that push a rigidbody up, a rigidbody character controller, a
 * turning roof fan, and an instancer that draws its children in batched calls. Each test builds
 * its objects with the base class's Make, Box and Mesh helpers, then reads positions, velocities
 * or the recorded Graphics calls.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreScriptsTests : Scene
{
    class Host : MonoBehaviour { }

    [Fact]
    public void SceneDataIsHandedOnOnce()
    {
        // The second value for key 1 replaces the first, and reading it hands it out once, so the
        // next read gives the default 0.
        SceneData.SetTransferData(1, 4);
        SceneData.SetTransferData(1, 5);
        Assert.Equal(5, SceneData.GetTransferData<int>(1));
        Assert.Equal(0, SceneData.GetTransferData<int>(1));
    }

    [Fact]
    public void SingleCoroutineRunsOneAtATimeWithItsEndAction()
    {
        var host = Make("host").AddComponent<Host>();
        var single = new SingleCoroutine(host);
        int first = 0, second = 0, steps = 0;
        IEnumerator Forever()
        {
            while (true)
            {
                steps++;
                yield return null;
            }
        }
        IEnumerator Twice()
        {
            yield return null;
            yield return null;
            single.EndCoroutine();
        }
        // Starting Twice while Forever runs ends Forever and runs its end action once. Forever
        // counted one step when started and one in each of the 2 frames, so steps stays 3 after it
        // is replaced. Twice yields twice and ends itself in the third frame, which runs its end
        // action and clears started.
        single.StartCoroutine(Forever(), () => first++);
        Frames(2);
        single.StartCoroutine(Twice(), () => second++);
        Assert.Equal(1, first);
        Assert.True(single.started);
        Frames(3);
        Assert.Equal(3, steps);
        Assert.Equal(1, second);
        Assert.False(single.started);
        IEnumerator AtOnce()
        {
            single.EndCoroutine();
            yield break;
        }
        // A coroutine that ends itself before its first yield runs its end action during
        // StartCoroutine, so second is already 2 on the next line.
        single.StartCoroutine(AtOnce(), () => second++);
        Assert.Equal(2, second);
        Assert.False(single.started);
    }

    [Fact]
    public void BinPackingTurnsStacksLeavesOverAndAddsIntoFreedArea()
    {
        var stack = Mesh(new Vector3(0.15f, 0.1f, 0.15f));
        var big = Box("big", new Vector3(1f, 0.3f, 0.6f));
        var turned = Box("turned", new Vector3(0.35f, 0.2f, 0.8f));
        var leftover = Box("leftover", new Vector3(0.5f, 0.1f, 0.5f), new Vector3(9, 9, 9));
        var bottom = Box("bottom", default, mesh: stack);
        var top = Box("top", default, mesh: stack);
        var packer = default(BinPacking);
        // In a 1 × 1 area with height 0.4, big fills x 0–1, z 0–0.6, although it is listed fourth.
        // Turned, rotated to 0.8 × 0.35, takes x 0–0.8, z 0.6–0.95. The first stack item takes x
        // 0.8–0.95, z 0.6–0.75, with its twin on top. The 0.5-wide leftover fits in no remaining
        // gap.
        packer.Start(Vector3.zero, 0.4f, new Vector2(1f, 1f), new[] { bottom, leftover, turned, big, top });
        packer.PackItems(out var left, out _);

        Assert.Equal(new[] { leftover }, left);
        Assert.Equal(new Vector3(0.5f, 0.15f, 0.3f), big.transform.position);
        Assert.Equal(90f, turned.transform.eulerAngles.y, 2);
        Near(new Vector3(0.4f, 0.1f, 0.775f), turned.transform.position);
        Assert.Equal(new Vector3(0.875f, 0.05f, 0.675f), bottom.transform.position);
        Assert.Equal(bottom.transform.position + Vector3.up * 0.1f, top.transform.position);

        var added = Box("added", default, mesh: stack);
        var more = Box("more", default, mesh: stack);
        // Added takes the next 0.15 in z, from 0.75 to 0.9. More would need 0.9–1.05, past the
        // area, until deleting added frees that spot. A second delete of the same item fails.
        Assert.True(packer.Add(added));
        Assert.Equal(new Vector3(0.875f, 0.05f, 0.825f), added.transform.position);
        Assert.False(packer.Add(more));
        Assert.True(packer.Delete(added));
        Assert.False(packer.Delete(added));
        Assert.True(packer.Add(more));
        Assert.Equal(added.transform.position, more.transform.position);
    }

    [Fact]
    public void RobotMuscleLegsPushTheBodyOffTheGround()
    {
        Make("ground", new Vector3(0, -0.1f, 0)).AddComponent<BoxCollider>().size = new Vector3(10, 0.2f, 10);
        var body = Make("body", new Vector3(0, 1, 0));
        var rb = body.AddComponent<Rigidbody>();
        rb.mass = 10;
        RobotMuscle.LegData Leg(float x)
        {
            var leg = Make("leg", new Vector3(x, 0.9f, 0), body.transform);
            Make("shin", new Vector3(x, 0.7f, 0.1f), leg.transform);
            return new RobotMuscle.LegData(Make("touch", new Vector3(x, 0.55f, 0), body.transform).transform, leg.transform, Vector3.down);
        }
        var muscle = body.AddComponent<RobotMuscle>();
        muscle.left_leg = Leg(-0.3f);
        muscle.right_leg = Leg(0.3f);

        Frames(1);
        // Gap 0.55 of 1.1: 700 a leg over one fixed step, no damping at the first contact nor once
        // the gap stays.
        float step = 2 * 700f / 10 * Time.fixedDeltaTime;
        Assert.Equal(step, rb.velocity.y, 3);
        Frames(1);
        Assert.Equal(2 * step, rb.velocity.y, 3);
        Assert.NotEqual(Quaternion.identity, muscle.left_leg.leg.GetChild(0).localRotation);
        Assert.Equal(Quaternion.identity, muscle.left_leg.leg.localRotation);
        // Back on the ground at gap 0.45 after losing it: no damping from the gap before.
        body.transform.position = new Vector3(0, 3, 0);
        Frames(1);
        body.transform.position = new Vector3(0, 0.9f, 0);
        Frames(1);
        // Each leg adds 1400 × (1 − gap / 1.1) over mass 10, here 1400 × (1 − 0.45 / 1.1) ≈ 827
        // per leg. The lifted frame at y 3 adds nothing to the expected velocity.
        Assert.Equal(2 * step + 2 * 1400f * (1 - 0.45f / 1.1f) / 10 * Time.fixedDeltaTime, rb.velocity.y, 3);
    }

    [Fact]
    public void RigidControllerMovesStandsAndTogglesItsCollider()
    {
        Make("ground", new Vector3(0, -0.1f, 0)).AddComponent<BoxCollider>().size = new Vector3(10, 0.2f, 10);
        var go = Make("body", new Vector3(0, 1.05f, 0));
        var rb = go.AddComponent<Rigidbody>();
        rb.mass = 2;
        var capsule = go.AddComponent<CapsuleCollider>();
        var controller = go.AddComponent<RigidController>();
        controller.height = 2;

        Assert.Equal(-30000f, rb.velocity.y);
        controller.Move(new Vector3(1, 0, 0));
        Assert.Equal(new Vector3(20, 0, 0), rb.velocity);
        Assert.True(controller.isGrounded);
        go.transform.position = new Vector3(0, 2, 0);
        Assert.False(controller.isGrounded);
        controller.Disable();
        Assert.True(controller.collider_.isTrigger);
        controller.Enable();
        Assert.False(capsule.isTrigger);
    }

    [Fact]
    public void RoofFanTurnsItsRatePerSecond()
    {
        var fan = Make("fan").AddComponent<RoofFan>();
        fan.perSecRot = new Vector3(0, 90, 0);
        Frames(50);
        Assert.Equal(90f, fan.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void FastInstancerDrawsItsChildrenGroupedByMesh()
    {
        var root = Make("root").AddComponent<FastInstancer>();
        var a = Mesh(Vector3.one);
        var mat = new Material();
        Box("a1", default, new Vector3(1, 0, 0), a, root.transform).sharedMaterial = mat;
        Box("a2", default, new Vector3(2, 0, 0), a, root.transform).sharedMaterial = mat;
        Box("b", Vector3.one, new Vector3(3, 0, 0), parent: root.transform);
        Frames(1);
        // No children remain after the first frame. A1 and a2 share mesh and material, so they are
        // drawn in one call in child order, and b makes the second call.
        Assert.Equal(0, root.transform.childCount);
        var drawnA = Graphics.calls.Single(c => c.mesh == a);
        Assert.Same(mat, drawnA.material);
        Assert.Equal(new[] { 1f, 2f }, drawnA.matrices.Select(m => m.GetPosition().x));
        Assert.Equal(2, Graphics.calls.Count);
        Frames(1);
        Assert.Equal(2, Graphics.calls.Count);
    }

    [Fact]
    public void FastInstancerDrawsAtMost1023InACall()
    {
        var root = Make("root").AddComponent<FastInstancer>();
        var a = Mesh(Vector3.one);
        for (int i = 0; i < 1100; i++) Box("a", default, default, a, root.transform);
        Frames(1);
        // 1100 instances of one mesh split into a full call of 1023 and the remaining 77.
        Assert.Equal(new[] { 1023, 77 }, Graphics.calls.Select(c => c.matrices.Length));
    }
}
