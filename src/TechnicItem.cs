using UnityEngine;

/// <summary>
/// A part that wears: weartear is 1 when new and lower as it wears.
/// </summary>
public class TechnicItem : MonoBehaviour
{
    public float weartear = 1f;
}
