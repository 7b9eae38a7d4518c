using UnityEngine;

/// <summary>
/// The app's page of saved listings.
/// </summary>
public class PFSaves : MonoBehaviour
{
}
