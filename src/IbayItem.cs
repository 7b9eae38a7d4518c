using UnityEngine;

/// <summary>
/// A listing of Ibay: a template's item sold by a seller, on the list for one to three days from
/// the day it was listed. Bought by the player, it comes after its delivery time.
/// </summary>
public class IbayItem
{
    public Item item;

    public Seller seller;

    public int price;

    public int day;

    private int days = Random.Range(1, 4);

    private float delivery = Random.Range(60f, 180f);

    private Ibay ibay;

    public IbayItem(Ibay ibay, IbayTemplate template, Seller seller)
    {
        this.ibay = ibay;
        this.seller = seller;
        item = template.item;
        price = template.price;
        day = Sing<DayCycle>.get.GetDay();
    }

    public bool Overdued()
    {
        return Sing<DayCycle>.get.GetDay() - day >= days;
    }

    public void BuyByOwn()
    {
        ibay.RegisterTimer(Deliver);
    }

    private void Deliver(float passed)
    {
        delivery -= passed;
        if (delivery <= 0f)
        {
            ibay.UnRegisterTimer(Deliver);
            ibay.Notify(Language.ReadSentence(68, true), Language.ReadSentence(seller.nameCode, true), true);
        }
    }

    public bool Take()
    {
        if (delivery > 0f)
        {
            return false;
        }
        Object.Instantiate(item);
        return true;
    }

    public void Remove()
    {
        ibay.UnRegisterTimer(Deliver);
    }
}
