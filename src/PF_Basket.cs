using UnityEngine;

/// <summary>
/// The app's page of the basket.
/// </summary>
public class PF_Basket : MonoBehaviour
{
}
