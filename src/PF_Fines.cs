using UnityEngine;

/// <summary>
/// The app's page of fines.
/// </summary>
public class PF_Fines : MonoBehaviour
{
}
