using System;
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
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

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

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }
}
