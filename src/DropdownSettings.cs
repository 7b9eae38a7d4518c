using UnityEngine;

/// <summary>
/// Settings of an ExDropdown, on the same object.
/// </summary>
public class DropdownSettings : MonoBehaviour
{
    public Vector2 blockerSize;
}
