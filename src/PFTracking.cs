using UnityEngine;

/// <summary>
/// The app's page of deliveries.
/// </summary>
public class PFTracking : MonoBehaviour
{
}
