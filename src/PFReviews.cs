using UnityEngine;

/// <summary>
/// The app's page of reviews.
/// </summary>
public class PFReviews : MonoBehaviour
{
}
