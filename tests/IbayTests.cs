/*
 * Tests the Ibay shop component: listings, tab switching, event and timer registration, buying and
 * delivery, selling by ship code, fines, pricing rules, daily income, saving and the MapDrawer.
 * The constructor runs Build, and xUnit creates a new instance for each test. So every test gets a
 * fresh player, item catalogue, Money with 1000 on the card, Phone, DayCycle and window of tabs
 * and pages. Ibay is wired while inactive and then activated with a frame stepped, so its start-up
 * sees every field. SaveAndLoad calls Build again after clearing the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class IbayTests : Scene
{
    Ibay ibay;
    Money money;
    Phone phone;

    public IbayTests()
    {
        Build();
    }

    void Build()
    {
        MakePlayer();
        var items = new List<Item>();
        // Each tuple is an inclusive id range and a step, 42 items in all; for example, 400 to 412
        // by 2 yields 7.
        foreach (var (from, to, step) in new[] { (450, 458, 2), (500, 509, 1), (296, 300, 2), (900, 905, 1), (800, 803, 1), (850, 852, 1), (400, 412, 2), (630, 631, 1), (650, 651, 1) })
            for (int id = from; id <= to; id += step)
            {
                var item = Make("item" + id).AddComponent<Item>();
                item.id = id;
                // Price is the id modulo 100, so item 458 costs 58.
                Set(item, "price", id % 100);
                items.Add(item);
            }
        Sing<GlobalLoader>.get.items = items.ToArray();
        money = Make("money").AddComponent<Money>();
        money.cardmoney.val = 1000;
        phone = new GameObject("phone", typeof(AudioSource), typeof(Phone)).GetComponent<Phone>();
        Make("days").AddComponent<DayCycle>();
        var window = Make("window").transform;
        var low = Make("lowpanel", default, window).transform;
        foreach (var n in new[] { "finder", "profile", "notific", "sells" })
            Make("mark", default, Make(n, default, low).AddComponent<label>().transform).AddComponent<Image>();
        foreach (var n in new[] { "Find", "Profile", "Sells", "Notify" })
            Make("page" + n, default, window);
        window.Find("pageFind").gameObject.AddComponent<PageFind>();
        var go = Make("ibay");
        // Ibay is set up inactive so it starts only after window, basket and notify page are
        // assigned.
        go.SetActive(false);
        ibay = go.AddComponent<Ibay>();
        ibay.window = window;
        ibay.basket_pref = Make("basket").transform;
        ibay.basketList = Make("pageBasket").AddComponent<PF_Basket>();
        ibay.getNotify = window.Find("pageNotify").gameObject.AddComponent<PageNotify>();
        go.SetActive(true);
        Frames(1);
    }

    /// <summary>
    /// Reads Ibay's private per-day income list through reflection.
    /// </summary>
    List<int> Income() => (List<int>)typeof(Ibay).GetField("everyDayIncome", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ibay);

    [Fact]
    public void ListingsAndTabs()
    {
        var list = ibay.ibayitems.Get();
        // The 42 items give 19 listings. Each is priced at its item's shopPrice, and at most 9
        // cost more than 50.
        Assert.Equal(19, list.Count);
        Assert.True(list.All(x => x.price == x.item.shopPrice) && list.Count(x => x.price > 50) <= 9);

        int changed = 0, ticks = 0;
        Action act = () => changed++;
        Action<float> tick = x => ticks++;
        // Each handler is registered twice, yet (1, 1) is expected: a repeated registration adds
        // no second call.
        for (int i = 0; i < 2; i++)
        {
            ibay.RegisterEvent(Ibay.Event.ItemsChanged, act);
            ibay.RegisterTimer(tick);
        }
        ibay.GenerateRandomItems();
        Engine.Frames(1.1f);
        Assert.Equal((1, 1), (changed, ticks));

        var tab = ibay.window.Find("lowpanel/profile");
        // Clicking the profile tab leaves only pageProfile active and turns its mark blue.
        tab.GetComponent<label>().OnPointerClick(new PointerEventData(null));
        Assert.Equal(new[] { false, true, false, false }, new[] { "Find", "Profile", "Sells", "Notify" }.Select(x => ibay.window.Find("page" + x).gameObject.activeInHierarchy));
        Assert.Equal(Color.blue, tab.GetChild(0).GetComponent<Image>().color);
    }

    [Fact]
    public void BuyDeliveryAndTake()
    {
        var bought = ibay.ibayitems.Get().Take(2).ToArray();
        // Bought listings leave the store list and are held in buyedItems in the same order.
        ibay.AddBuyedItems(bought);
        Assert.Equal(bought, ibay.buyedItems);
        Assert.DoesNotContain(bought[0], ibay.ibayitems.Get());

        // Taking an item before it is delivered does nothing.
        ibay.TakeDeliveredItem(bought[0]);
        Assert.Contains(bought[0], ibay.buyedItems);

        // After 181 seconds the order arrives, with a notification naming the seller and one
        // Notify sound for each bought item.
        Engine.Frames(181);
        Assert.Contains(((INotifable)ibay, "Your order has come", Language.ReadSentence(bought[0].seller.nameCode, true)), phone.notifications);
        Assert.Equal(2, phone.GetComponent<AudioSource>().shots.Count(x => x.clip == PhoneSounds.Notify));
        // Taking it now removes it from buyedItems and spawns a clone of its item object.
        ibay.TakeDeliveredItem(bought[0]);
        Assert.Equal(new[] { bought[1] }, ibay.buyedItems);
        Assert.NotNull(GameObject.Find(bought[0].item.name + "(Clone)"));
    }

    [Fact]
    public void SellAndShip()
    {
        SellItem a = new SellItem(40), b = new SellItem(15);
        ibay.mySellItems.Change(x => x.AddRange(new[] { a, b }));
        var sold = Make("sold").AddComponent<IbaySold>();

        // A ship code finds its sell item. A send succeeds only once, an unknown code fails, and
        // the sale adds its price of 40 to the 1000 on the card.
        Assert.Same(a, ibay.FindSellItemCode(a.GetShipCode()));
        Assert.True(ibay.SendItem(a.GetShipCode(), sold));
        Assert.False(ibay.SendItem(a.GetShipCode(), sold));
        Assert.False(ibay.SendItem("no code", sold));
        Assert.Null(ibay.FindSellItemCode(a.GetShipCode()));
        Assert.Equal(1040f, money.cardmoney.val);

        ibay.RemoveSellItem(b);
        Assert.Equal(1, ibay.mySellItems.Count);
    }

    [Fact]
    public void FinesAndReviews()
    {
        var fine = new IbayFine();
        // A fine posts one notification from Ibay, reaches the notify page and plays no sound.
        ibay.AddFine(fine);
        Assert.Equal(((INotifable)ibay, "You have been fined", "Ibay"), phone.notifications.Single());
        Assert.Equal(new[] { fine }, ibay.getNotify.fines);
        Assert.Empty(phone.GetComponent<AudioSource>().shots);

        // Twelve entries are added one at a time, and only the last 10 remain.
        var reviews = Enumerable.Range(0, 12).Select(x => new Review { image = new Sprite() }).ToArray();
        foreach (var r in reviews)
            ibay.reviews.Change(x => x.Add(r));
        // After a frame the dropped entries' images are cleared, while the kept ones keep theirs.
        Frames(1);
        Assert.Equal(reviews.Skip(2), ibay.reviews.Get());
        Assert.True(reviews[1].image == null && reviews[2].image != null);
    }

    [Fact]
    public void Rules()
    {
        // Durability values 0.015, 0.1, 0.3, 0.6 and 1 map to the ItemState values in declared
        // order.
        Assert.Equal(Enum.GetValues<ItemState>(), new[] { 0.015f, 0.1f, 0.3f, 0.6f, 1f }.Select(Ibay.GetState));
        Assert.Equal(new[] { 0.5f, 0.75f }, Ibay.GetInterval(ItemState.Good));
        // Delivery price by size: (1, 0.5, 0.2) costs 7, a cube of 3 costs 12 and a cube of 0.1
        // costs 2.
        Assert.Equal(new[] { 7, 12, 2 }, new[] { new Vector3(1, 0.5f, 0.2f), Vector3.one * 3, Vector3.one * 0.1f }.Select(ibay.CalculateDeliveryPrice));
        var sold = Make("sold").AddComponent<IbaySold>();
        (sold.normalPrice, sold.minPrice) = (100, 30);
        Set(sold, "durability", 0.5f);
        // With a normal price of 100 and a minimum of 30, an asking price of 40 matches 1.25 at
        // durability 0.5 and 0.75 at 0.1.
        float match = Ibay.DurabilityMatch(sold, 40);
        Set(sold, "durability", 0.1f);
        Assert.Equal((1.25f, 0.75f), (match, Ibay.DurabilityMatch(sold, 40)));
        (ibay.mySells, ibay.myrating) = (5, 0);
        // Five sales with a rating of 0 give a selling power of 0.3.
        Assert.Equal(0.3f, ibay.SellingPower(), 4);

        var days = Sing<DayCycle>.get;
        days.dayLength = 1;
        // After earning 30 and one engine step, the income list reads 100, 100, 30. Spending 50
        // and three more steps turn it to all zeros.
        money.AddMoney(30);
        Engine.Frames(1);
        Assert.Equal(new[] { 100, 100, 30 }, Income());
        money.cardmoney.val -= 50;
        Engine.Frames(3);
        Assert.Equal(new[] { 0, 0, 0 }, Income());

        // With days stopped, 400 seconds of churn must leave no overdue listing, and every removed
        // listing must count as a seller's sale.
        days.enabled = false;
        var before = ibay.ibayitems.Get().ToList();
        Engine.Frames(400);
        var now = ibay.ibayitems.Get();
        Assert.DoesNotContain(now, x => x.Overdued());
        Assert.Equal(before.Except(now).Count(), ibay.sellers.Sum(x => x.sells));
    }

    [Fact]
    public void SaveAndLoad()
    {
        (ibay.mySells, ibay.myrating) = (3, 4.5f);
        // Sales, rating and a fine of 25 must survive Quit, Clear and a rebuild.
        ibay.AddFine(new IbayFine { sum = 25 });
        Engine.Quit();
        Engine.Clear();
        Build();
        // Deleted before asserting, so the save never outlives the test.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.json"));
        Assert.Equal((3, 4.5f, 25, 1), (ibay.mySells, ibay.myrating, ibay.fines[0].sum, ibay.fines.Count));
    }

    [Fact]
    public void Map()
    {
        var pl = Sing<Player>.get.transform;
        // The player stands at x 50, z 50, inside world bounds running from nw at (0, 100) to se
        // at (100, 0).
        pl.position = new Vector3(50, 0, 50);
        var go = new GameObject("map", typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(400, 400);
        go.SetActive(false);
        var map = go.AddComponent<MapDrawer>();
        Set(map, "mapTex", new Sprite { texture = new Texture { width = 1000, height = 1000 } });
        Set(map, "worldBounds", new[] { Make("nw", Vector3.forward * 100).transform, Make("se", Vector3.right * 100).transform });
        // Point is a private nested type, so the points array is built and filled through
        // reflection.
        var pt = typeof(MapDrawer).GetNestedType("Point", BindingFlags.NonPublic);
        var points = Array.CreateInstance(pt, 2);
        var marks = new Image[2];
        for (int i = 0; i < 2; i++)
        {
            object p = Activator.CreateInstance(pt);
            Set(p, "imag", marks[i] = Make("mark", default, go.transform).AddComponent<Image>());
            // The two pivots sit at x 55 and x 90, both at z 55.
            Set(p, "pivot", Make("pivot", new Vector3(55 + 35 * i, 0, 55)).transform);
            points.SetValue(p, i);
        }
        Set(map, "points", points);
        go.SetActive(true);
        Frames(12);
        void At(float x, float y) => Near(new Vector3(x, y), map.vertices[0].uv0);
        // After 12 frames the map's first vertex uv is at 0.35, 0.35, and only the first point's
        // mark is shown.
        At(0.35f, 0.35f);
        Assert.True(marks[0].enabled && !marks[1].enabled);

        // Scrolling 0.5 at (100, 0) zooms and moves the uv to 0.425, 0.4. A drag of -19200 then
        // shifts it to 0.8.
        var e = new PointerEventData(null) { position = new Vector2(100, 0), scrollDelta = new Vector2(0, 0.5f) };
        map.OnScroll(e);
        At(0.425f, 0.4f);
        e.delta = new Vector2(-19200, 0);
        map.OnDrag(e);
        At(0.8f, 0.4f);

        Frames(40);
        // Forty frames later, a 10-unit move leaves the dragged view in place. A move to x 70
        // recentres it at 0.55, which is the first 0.35 plus 20 of the 100-unit width.
        pl.position = new Vector3(60, 0, 50);
        Frames(13);
        At(0.8f, 0.4f);
        pl.position = new Vector3(70, 0, 50);
        Frames(1);
        At(0.55f, 0.35f);
    }
}
