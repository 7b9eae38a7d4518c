using UnityEngine;

/// <summary>
/// The app's page of a listing's description.
/// </summary>
public class PFItemDescription : MonoBehaviour
{
}
