using UnityEngine;

/// <summary>
/// A world position lent out by GlobalLoader and given back to it.
/// </summary>
public class DynamicTransform
{
    public Vector3 position;
}
