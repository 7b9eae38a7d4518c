/*
 * Checks the shop end to end. Looking at a shelf shows a prompt, Interact copies the item onto the
 * counter and hides the shelf, and Buy charges money and spawns the goods on a checked place or in
 * baskets. The constructor builds a player, shop, money, an error Text and two priced items with
 * their shelves, then steps one frame so everything wakes before a test acts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : Scene
{
    Player pl;
    Shop shop;
    Money money;
    Text message;
    Item cup, mug;
    Shopitem cupShelf, mugShelf;

    public ShopTests()
    {
        pl = MakePlayer();
        shop = Make("shop").AddComponent<Shop>();
        money = Make("money").AddComponent<Money>();
        message = new GameObject("message", typeof(Text), typeof(ErrorHandler)).GetComponent<Text>();
        money.cardmoney.val = 20;
        money.walletmoney.val = 10;
        // The prices 12 and 5, set against 20 on the card and 10 in the wallet, drive the money
        // assertions.
        cup = Loose("cup", 0.2f, new Vector3(0, -50, 0), 12);
        mug = Loose("mug", 0.2f, new Vector3(0, -60, 0), 5);
        mug.id = 1;
        Sing<GlobalLoader>.get.items = new[] { cup, mug };
        shop.stole = Make("counter", new Vector3(0, 0, -1.5f)).transform;
        shop.spawnPlace = Make("place", new Vector3(5, 0, 0)).transform;
        // A unit box centred half a unit above the place; a crate overlapping it makes Buy refuse.
        shop.spawnChecker = Box("checker", Vector3.one, new Vector3(5, 0.5f, 0));
        shop.checkPlace = true;
        cupShelf = Shelf(cup, -0.3f);
        mugShelf = Shelf(mug, 0.3f);
        Frames(1);
    }

    static Item Loose(string name, float size, Vector3 pos, int price = 0)
    {
        var r = Box(name, new Vector3(size, 0.3f, size), pos);
        r.sharedMaterial = new Material();
        r.gameObject.AddComponent<BoxCollider>();
        r.gameObject.AddComponent<Rigidbody>();
        var item = r.gameObject.AddComponent<Item>();
        Set(item, "price", price);
        return item;
    }

    Shopitem Shelf(Item pref, float x)
    {
        // Shelves stand 1.5 ahead at camera height, one on each side of centre, and pricer points
        // at the loose item to copy.
        var s = Box("shelf", Vector3.one * 0.2f, new Vector3(x, 0.7f, 1.5f)).gameObject.AddComponent<Shopitem>();
        s.gameObject.AddComponent<BoxCollider>();
        s.shp = shop;
        s.id = pref.id;
        s.pricer = pref.gameObject;
        return s;
    }

    static Basket MakeBasket(Vector3 pos)
    {
        var r = Box("basket", new Vector3(0.6f, 0.4f, 0.6f), pos);
        r.gameObject.AddComponent<BoxCollider>();
        r.gameObject.AddComponent<Rigidbody>();
        var b = r.gameObject.AddComponent<Basket>();
        b.rend = r;
        b.rootItem = r.gameObject.AddComponent<Item>();
        // Both children move with each clone, and itemSpawner sits at the basket's lower corner,
        // half its 0.6 × 0.4 × 0.6 size back from its centre.
        b.rootT = Make("root", pos, r.transform).transform;
        b.itemSpawner = Make("spawn", pos - new Vector3(0.3f, 0.2f, 0.3f), r.transform).transform;
        b.area = Vector2.one * 0.25f;
        return b;
    }

    void Pick(Component c)
    {
        Look(pl, c.transform.position);
        Press(Controls.Interact);
    }

    bool Shown(Component c) => c.GetComponent<Renderer>().enabled && c.GetComponent<Collider>().enabled;

    Vector3 At(string name) => GameObject.Find(name).transform.position;

    bool Frozen(string name) => GameObject.Find(name).GetComponent<Rigidbody>().isKinematic;

    [Fact]
    public void PickGoesToTheCounterAndBack()
    {
        Look(pl, cupShelf.transform.position);
        Assert.Equal("[Interact] take\n12$", pl.prompt);
        Press(Controls.Interact);
        // Every counter copy is named shopitmm, so the cup's copy is renamed later to tell it
        // apart.
        var copy = GameObject.Find("shopitmm");
        Assert.Equal(Tags.interact, copy.tag);
        Assert.Same(cup.GetComponent<MeshFilter>().sharedMesh, copy.GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(cup.GetComponent<Renderer>().sharedMaterial, copy.GetComponent<Renderer>().sharedMaterial);
        // The counter (0, 0, -1.5) plus the cup's half size (0.1, 0.15, 0.1) gives (0.1, 0.15,
        // -1.4).
        Near(new Vector3(0.1f, 0.15f, -1.4f), copy.transform.position);
        Assert.False(Shown(cupShelf));
        var shot = pl.GetComponent<AudioSource>().shots[0];
        Assert.True(shot.volume == 0.3f && System.Array.IndexOf(MySounds.TakeItem, shot.clip) >= 0);

        // Moving 40 away and back hides the shelves and then shows them again, but the cup's shelf
        // stays hidden while its copy is on the counter.
        pl.transform.position = new Vector3(0, 0, -40);
        Frames(1);
        Assert.False(Shown(mugShelf));
        pl.transform.position = Vector3.zero;
        Frames(1);
        Assert.True(Shown(mugShelf) && !Shown(cupShelf));

        copy.name = "cup copy";
        Pick(mugShelf);
        Near(new Vector3(0.3f, 0.15f, -1.4f), At("shopitmm"));
        // Picking the copy destroys it and brings its shelf back, and the mug copy moves into the
        // first slot.
        Pick(copy.transform);
        Assert.True(copy == null && Shown(cupShelf));
        Near(new Vector3(0.1f, 0.15f, -1.4f), At("shopitmm"));
    }

    [Fact]
    public void FullCounterRefusesThePick()
    {
        // A 0.3 pack holds one 0.2 item but not two side by side (0.4), so the second pick is
        // refused and plays no sound.
        shop.packSize = new Vector2(0.3f, 0.3f);
        Pick(cupShelf);
        Pick(mugShelf);
        Assert.Equal("There is no room left on the counter", message.text);
        Assert.True(Shown(mugShelf));
        Assert.Single(pl.GetComponent<AudioSource>().shots);
    }

    [Fact]
    public void BuyPutsTheGoodsOnThePlace()
    {
        Pick(cupShelf);
        Pick(mugShelf);
        shop.Buy();
        Frames(1);
        // The place (5, 0, 0) plus the half size gives the cup at (5.1, 0.15, 0.1), and the mug
        // follows 0.2 further along x.
        Near(new Vector3(5.1f, 0.15f, 0.1f), At("cup(Clone)"));
        Near(new Vector3(5.3f, 0.15f, 0.1f), At("mug(Clone)"));
        Assert.False(Frozen("cup(Clone)") || Frozen("mug(Clone)"));
        Assert.Null(GameObject.Find("shopitmm"));
        // The 17 (12 + 5) comes off the card's 20, leaving 3, and the wallet's 10 is untouched.
        Assert.Equal((3f, 10f), (money.cardmoney.val, money.walletmoney.val));
    }

    [Fact]
    public void BuyFillsBasketsAndAnOverflowBasket()
    {
        shop.useBaskets = true;
        shop.basket = MakeBasket(new Vector3(0, -80, 0)).gameObject;
        shop.basketSpawner = Make("spawner", new Vector3(-5, 0, 0)).transform;
        // Each extra basket is spawned one offset further from the spawner.
        shop.offset = Vector3.forward;
        Pick(cupShelf);
        Pick(mugShelf);
        shop.Buy();
        // The clone stands at (-5, 0, 0), so its item spawner is at (-5.3, -0.2, -0.3), and adding
        // the cup's half size gives the expected point.
        Near(new Vector3(-5.2f, -0.05f, -0.2f), At("cup(Clone)"));
        // Goods stay kinematic until the next frame releases them.
        Assert.True(Frozen("cup(Clone)") && Frozen("mug(Clone)"));
        Frames(1);
        // A 0.25 area holds only one 0.2 item, so the mug goes into a second basket one unit
        // forward.
        Near(new Vector3(-5.2f, -0.05f, 0.8f), At("mug(Clone)"));
        Assert.False(Frozen("cup(Clone)") || Frozen("mug(Clone)"));
    }

    [Fact]
    public void OverflowOnThePlaceGoesOnTopOfThePlacedGoods()
    {
        Pick(cupShelf);
        Pick(mugShelf);
        // The pack is shrunk after both picks, so it counts only at Buy: the mug does not fit
        // beside the cup and is stacked 0.3 higher, on top of it.
        shop.packSize = Vector2.one * 0.25f;
        shop.Buy();
        Frames(2);
        Near(new Vector3(5.1f, 0.45f, 0.1f), At("mug(Clone)"));
    }

    [Fact]
    public void BasketsTakeAChildRendererAndStopWhenNothingFits()
    {
        shop.useBaskets = true;
        var prefab = MakeBasket(new Vector3(0, -80, 0));
        shop.basket = prefab.gameObject;
        shop.basketSpawner = Make("spawner", new Vector3(-5, 0, 0)).transform;
        var jar = Make("jar", new Vector3(0, -70, 0));
        // The jar's only renderer is on its child, so the child's position is the one checked.
        Box("glass", new Vector3(0.2f, 0.3f, 0.2f), jar.transform.position, parent: jar.transform).sharedMaterial = new Material();
        var item = jar.AddComponent<Item>();
        item.id = 2;
        Sing<GlobalLoader>.get.items = new[] { cup, mug, item };
        Pick(Shelf(item, 0));
        shop.Buy();
        Frames(1);
        Near(new Vector3(-5.2f, -0.05f, -0.2f), GameObject.Find("jar(Clone)").transform.GetChild(0).position);
        // The change to the prefab affects the next basket: a 0.1 area holds no 0.2 item, so the
        // cup is left loose.
        prefab.area = Vector2.one * 0.1f;
        Pick(cupShelf);
        shop.Buy();
        Frames(3);
        Assert.False(Frozen("cup(Clone)"));
    }

    [Fact]
    public void BuyIsRefusedWithNothingABlockedPlaceOrTooLittleMoney()
    {
        shop.Buy();
        Assert.Equal("There is nothing on the counter", message.text);
        Pick(cupShelf);
        Frames(120);
        var crate = Box("crate", Vector3.one, new Vector3(5, 0.5f, 0.5f));
        crate.gameObject.AddComponent<BoxCollider>();
        shop.Buy();
        Assert.Equal("The place for the goods is taken", message.text);
        Object.Destroy(crate.gameObject);
        Frames(120);
        // 10 in all is below the cup's 12, and nothing is charged.
        money.cardmoney.val = money.walletmoney.val = 5;
        shop.Buy();
        Assert.Equal("You do not have enough money", message.text);
        Assert.Equal((5f, 5f), (money.cardmoney.val, money.walletmoney.val));
        Assert.Null(GameObject.Find("cup(Clone)"));
    }

    [Fact]
    public void BasketCarriesTheSmallFreeItemsInside()
    {
        var at = new Vector3(1.2f, 0.5f, 0);
        var basket = MakeBasket(at);
        // With a 0.25 area, the 0.2 item fits, the 0.35 one does not, and the busy one is skipped.
        Item small = Loose("small", 0.2f, at), big = Loose("big", 0.35f, at), busy = Loose("busy", 0.2f, at);
        busy.busy = true;
        Make("lods").AddComponent<CellLODManager>();
        var lod = small.gameObject.AddComponent<CellLOD>();
        Pick(basket);
        Assert.Same(basket.rootT, small.transform.parent);
        Assert.True(Frozen("small"));
        Assert.True(big.transform.parent == null && busy.transform.parent == null);
        // A second Interact while looking away lets the basket go, which unparents and unfreezes
        // the small item and leaves its CellLOD enabled.
        Look(pl, new Vector3(0, 0.7f, -5));
        Press(Controls.Interact);
        Assert.Null(small.transform.parent);
        Assert.False(Frozen("small"));
        Assert.True(lod.enabled);
    }
}
