/// <summary>
/// An item that Ibay's sellers list, in its category, at the item's shop price.
/// </summary>
public class IbayTemplate
{
    public int category;

    public Item item;

    public int price;

    public IbayTemplate()
    {
    }

    public IbayTemplate(int category, Item item)
    {
        this.category = category;
        this.item = item;
        price = item.shopPrice;
    }
}
