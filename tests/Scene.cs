/*
 * Gives each test an empty engine, plus helpers that build in code the objects the game expects
 * and then step it frame by frame. Both the constructor and Dispose clear the shared static
 * Engine, and the assembly attribute turns off parallel runs because every test uses that one
 * world. Helpers that aim the camera or press a key also step frames, so the player's update sees
 * each change.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene's stand-in for the tests: each test starts from an empty engine and builds in code
/// what a Unity scene would hold.
/// </summary>
public abstract class Scene : IDisposable
{
    protected Scene()
    {
        Engine.Clear();
    }

    public void Dispose()
    {
        Engine.Clear();
    }

    protected static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        // Parenting with worldPositionStays false and then setting position means the position
        // argument is always a world position, even under a parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Bounds are centred on the origin with extents of half the size, e.g. size (0.2, 0.3, 0.2)
    /// gives extents (0.1, 0.15, 0.1).
    /// </summary>
    protected static Mesh Mesh(Vector3 size) => new Mesh { name = "mesh", bounds = new Bounds(Vector3.zero, size) };

    protected static MeshRenderer Box(string name, Vector3 size, Vector3 position = default, Mesh mesh = null, Transform parent = null)
    {
        var go = Make(name, position, parent);
        go.AddComponent<MeshFilter>().sharedMesh = mesh ?? Mesh(size);
        return go.AddComponent<MeshRenderer>();
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
    {
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
    }

    // Sets a field as the scene would, before the object wakes.
    protected static void Set(object target, string field, object value)
    {
        // GetField with NonPublic does not return private fields declared on base classes, so each
        // type up the chain is searched and the most derived match wins.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(field);
    }

    // The player with his camera, controller and audio source, and the loader of the scene.
    protected static Player MakePlayer(Vector3 position = default)
    {
        // The loader is made only when Sing<GlobalLoader>.get is null, and its empty item array
        // may be replaced by the test.
        if (Sing<GlobalLoader>.get == null) Make("loader").AddComponent<GlobalLoader>().items = new Item[0];
        var go = Make("player", position);
        go.AddComponent<CharacterController>();
        go.AddComponent<AudioSource>();
        go.AddComponent<CarInner>();
        Make("camera", position + Vector3.up * 0.7f, go.transform).AddComponent<Camera>();
        return go.AddComponent<Player>();
    }

    protected static void Look(Player pl, Vector3 point)
    {
        pl.cam.transform.rotation = Quaternion.LookRotation(point - pl.cam.transform.position);
        Frames(1);
    }

    protected static void Press(KeyCode key)
    {
        // The key is held for one frame and released for another, so it is seen down and then up.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }
}
