using UnityEngine;

/// <summary>
/// The player's own listing: shipped once under its code, which pays its price to the player.
/// </summary>
public class SellItem
{
    public int price;

    public bool sended;

    private string code = Random.Range(100000, 1000000).ToString();

    public SellItem(int price)
    {
        this.price = price;
    }

    public string GetShipCode()
    {
        return code;
    }

    public bool Send(IbaySold sold)
    {
        if (sended)
        {
            return false;
        }
        sended = true;
        Sing<Money>.get.AddMoney(price);
        return true;
    }

    public void Remove()
    {
    }
}
