using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The basket of the app, made from its prefab on the basket page over the listing.
/// </summary>
public class IbayBasket : MonoBehaviour
{
    private List<IbayItem> items;

    public static IbayBasket Create(Transform pref, List<IbayItem> items, PF_Basket list)
    {
        var basket = Instantiate(pref, list.transform).gameObject.AddComponent<IbayBasket>();
        basket.items = items;
        return basket;
    }
}
