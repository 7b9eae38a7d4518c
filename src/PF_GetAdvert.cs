using UnityEngine;

/// <summary>
/// The app's page of the player's adverts.
/// </summary>
public class PF_GetAdvert : MonoBehaviour
{
}
