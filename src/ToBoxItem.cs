using UnityEngine;

/// <summary>
/// The counter copy of a shelf pick: interacting with it puts the pick back on the shelf.
/// </summary>
public class ToBoxItem : Raycast
{
    public Item id;

    public MeshRenderer rend;

    public int price;

    private Shopitem source;

    private Shop shop;

    public void Init(Item id, Shopitem source, MeshRenderer rend, Shop shop)
    {
        this.id = id;
        this.source = source;
        this.rend = rend;
        this.shop = shop;
        price = source.price;
    }

    public override void OnRaycast(float dist)
    {
        shop.RemoveBoxItem(this);
        source.UnRip();
    }
}
