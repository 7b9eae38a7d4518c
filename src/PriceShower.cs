using UnityEngine;

/// <summary>
/// The price of a shelf item, added to its prompt while the player looks at it within distance.
/// </summary>
public class PriceShower : MonoBehaviour
{
    private int price;

    private float distance;

    public void Init(int price, float distance)
    {
        this.price = price;
        this.distance = distance;
    }

    public string Show(string prompt, float dist)
    {
        return dist > distance ? prompt : prompt + "\n" + price + "$";
    }
}
