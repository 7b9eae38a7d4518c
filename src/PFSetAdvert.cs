using UnityEngine;

/// <summary>
/// The app's page where the player writes an advert.
/// </summary>
public class PFSetAdvert : MonoBehaviour
{
}
