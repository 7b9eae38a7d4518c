using UnityEngine;

/// <summary>
/// The app's search page.
/// </summary>
public class PageFind : MonoBehaviour
{
}
