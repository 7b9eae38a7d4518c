using UnityEngine;

/// <summary>
/// An item the player sells on Ibay: its durability, its price when new and the least it is worth.
/// </summary>
public class IbaySold : MonoBehaviour
{
    public int normalPrice;

    public int minPrice;

    [SerializeField]
    private float durability = 1f;

    public float Durability()
    {
        return durability;
    }
}
