using UnityEngine;

/// <summary>
/// The base of everything the player interacts with: DuringCast each frame it is looked at,
/// OnRaycast when Interact is pressed at it, EndRaycast when the player looks away.
/// </summary>
public abstract class Raycast : MonoBehaviour
{
    public string[] manualtags;

    public abstract void OnRaycast(float dist);

    public virtual void DuringCast(float dist)
    {
    }

    public virtual void EndRaycast(float dist)
    {
    }
}
