/*
 * Runs an in-game online marketplace (Ibay) inside the phone. It also holds a zoomable map graphic
 * (MapDrawer) and an empty MapPage component. Ibay's Awake builds the item templates, hooks the
 * list notifications and creates the basket. Start builds the sellers, wires the tabs and posts
 * the first listings. FixedUpdate sends per-second ticks to timer subscribers and periodically
 * drops overdue listings and posts new ones, and DayUpdate rolls a three-day income window whose
 * average caps the prices of part of each new batch. MapDrawer maps world positions between two
 * bound transforms into the sprite's inner area, draws the visible UV window as one quad, and
 * shows only the markers inside that window.
 */
using System;
using System.Collections.Generic;
using Localize;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Club.Saves;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using System.Linq;

/// <summary>
/// With opt-in serialization only the JsonProperty fields are saved: mySells, myrating,
/// reviewCount, everyDayIncome, fines and lastDayMoney.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Ibay : MonoBehaviour, IDay, INotifable, ISaveable
{
	public enum Event
	{
		ItemsChanged
	}

	public const float maxRatingValue = 5f;
	public static Color ratingColor { get => new Color(1, 0.7f, 0); }
	public Sprite ico;
	public Sprite notifyImage { get => ico; }
	public string header { get => "Ibay"; }
	[JsonProperty] public int mySells = 0;
	[JsonProperty] public float myrating = 0;
	[JsonProperty] public int reviewCount = 0;
	public PersonalData personalData { get => new PersonalData(mySells, myrating); }
	public static UnityEngine.Color likeColor = new UnityEngine.Color(1f, 0.35f, 0.35f);
	public static UnityEngine.Color delivered = new UnityEngine.Color(0.18f, 0.71f, 0.05f);
	public static UnityEngine.Color ontheway = new UnityEngine.Color(0.78f, 0.7f, 0.1f);
	public Transform window;

	label finder, profile, notific;
	public label sells;
	PageFind pageFind;
	Transform pageProfile;
	Transform pageSells;
	Transform pageNotify;
	Transform lowpanel;

	/// <summary>
	/// Holds one multicast delegate slot per Event value, indexed by ToInt. Awake overwrites every
	/// slot with a no-op, so subscriptions only persist if made after Awake.
	/// </summary>
	Action[] eventacts = new Action[Enum.GetValues(typeof(Event)).Length];
	/// <summary>
	/// Starts as a no-op so FixedUpdate can invoke it with no subscribers.
	/// </summary>
	Action<float> timeUpdater = x => { };

	Phone phone;

	public NotifiedList<IbayItem> ibayitems = new NotifiedList<IbayItem>();
	public List<IbayItem> buyedItems = new List<IbayItem>();

	public IbayBasket basket;
	public Transform basket_pref;
	[UnityEngine.Header("Categories and names")]
	public PFCategories.Category[] categs;
	public IbayTemplate[] itemTemplates;
	/// <summary>
	/// Removing the handler before adding it means repeated registration still leaves exactly one
	/// subscription.
	/// </summary>
	public void RegisterEvent(Event eventype, Action act)
	{
		eventacts[eventype.ToInt()] -= act;
		eventacts[eventype.ToInt()] += act;
	}
	public void UnRegisterEvent(Event eventype, Action act)
	{
		eventacts[eventype.ToInt()] -= act;
	}
	/// <summary>
	/// Uses the same remove-then-add pattern, so a subscriber is never ticked twice per second.
	/// </summary>
	public void RegisterTimer(Action<float> subs)
	{
		timeUpdater -= subs;
		timeUpdater += subs;
	}
	public void UnRegisterTimer(Action<float> subs)
	{
		timeUpdater -= subs;
	}

	public NotifiedList<SellItem> mySellItems = new NotifiedList<SellItem>();
	public NotifiedList<Review> reviews = new NotifiedList<Review>();
	[HideInInspector]
	public Seller[] sellers;

	public UIAnimer uianimer;

	Save.Saver m_saver;
	[JsonProperty] private List<int> everyDayIncome = new List<int>();
	[JsonProperty] public NotifiedList<IbayFine> fines = new NotifiedList<IbayFine>();
	public Save.Saver saver { get => m_saver; }
	[JsonProperty] private int lastDayMoney;

	/// <summary>
	/// Returns the durability range a state covers, splitting [0,1] evenly over the non-NonWorking
	/// states. With five enum values, t is 0.25 and a state whose ToInt is 2 gets [0.25, 0.5].
	/// NonWorking gets [0, 0].
	/// </summary>
	public static float[] GetInterval(ItemState state)
	{
		if (state == ItemState.NonWorking)
			return new float[2];
		var states = Enum.GetValues(typeof(ItemState));
		float t = 1f / (states.Length - 1);
		return new float[2] { t * (state.ToInt() - 1), t * state.ToInt() };
	}

	/// <summary>
	/// This is the inverse of GetInterval. Subtracting 0.01 keeps a durability of 1 from indexing
	/// past the last state: with five values, 0.99/0.25 gives index 3+1=4, while 1/0.25 would give
	/// 5. Anything at or below 0.02 before the shift counts as NonWorking.
	/// </summary>
	public static ItemState GetState(float durab)
	{
		var states = Enum.GetValues(typeof(ItemState));
		float t = 1f / (states.Length - 1);
		durab = Mathf.Clamp01(durab);
		durab -= 0.01f;

		if (durab <= 0.01f) return ItemState.NonWorking;

		return (ItemState)states.GetValue((int)(durab / t) + 1);
	}

	private void Awake()
	{
		var money = Sing<Money>.get;
		// Sets the baseline for DayUpdate's income calculation. The handler only ever raises the
		// baseline, to the reported value.
		lastDayMoney = (int)(money.cardmoney.val + money.walletmoney.val);
		money.OnAddMoney += x =>
		{
			lastDayMoney = Mathf.Max(x, lastDayMoney);
		};

		// Seeds three days of 100 so GenerateRandomItems has a non-empty window to average before
		// the first DayUpdate.
		everyDayIncome.AddRange(new int[] { 100, 100, 100 });
		m_saver = new Save.Saver(this);
		// The category number indexes the listing categories and also builds the text id in
		// GetCategory.
		itemTemplates = new IbayTemplate[]
			{
				new IbayTemplate() {category = 0, item = Sing<GlobalLoader>.get.GetItem(450)},//BatteryA
				new IbayTemplate() {category = 0, item = Sing<GlobalLoader>.get.GetItem(452)},//BatteryAA
				new IbayTemplate() {category = 0, item = Sing<GlobalLoader>.get.GetItem(454)},//BatteryAAA
				new IbayTemplate() {category = 0, item = Sing<GlobalLoader>.get.GetItem(456)},//BatteryC
				new IbayTemplate() {category = 0, item = Sing<GlobalLoader>.get.GetItem(458)},//BatteryD
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(500)},//Broom
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(501)},//Broom2
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(502)},//Cup
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(503)},//Cup2
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(504)},//Drill
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(505)},//Drill2
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(506)},//ElectricScrewdriver
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(507)},//Grater
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(508)},//Grater2
				new IbayTemplate() {category = 1, item = Sing<GlobalLoader>.get.GetItem(509)},//Jug
				new IbayTemplate() {category = 2, item = Sing<GlobalLoader>.get.GetItem(296)},//HomeLamp
				new IbayTemplate() {category = 2, item = Sing<GlobalLoader>.get.GetItem(298)},//HomeLamp2
				new IbayTemplate() {category = 2, item = Sing<GlobalLoader>.get.GetItem(300)},//HomeLamp3
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(900)},//Apple
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(901)},//Carrot
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(902)},//Cucumber
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(903)},//Mango
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(904)},//Orange
				new IbayTemplate() {category = 3, item = Sing<GlobalLoader>.get.GetItem(905)},//Potato
				new IbayTemplate() {category = 4, item = Sing<GlobalLoader>.get.GetItem(800)},//BearTropyBlue
				new IbayTemplate() {category = 4, item = Sing<GlobalLoader>.get.GetItem(801)},//BearTropyGreen
				new IbayTemplate() {category = 4, item = Sing<GlobalLoader>.get.GetItem(802)},//BearTropyOrange
				new IbayTemplate() {category = 4, item = Sing<GlobalLoader>.get.GetItem(803)},//Monkey
				new IbayTemplate() {category = 5, item = Sing<GlobalLoader>.get.GetItem(850)},//CircularSaw
				new IbayTemplate() {category = 5, item = Sing<GlobalLoader>.get.GetItem(851)},//CircularSaw2
				new IbayTemplate() {category = 5, item = Sing<GlobalLoader>.get.GetItem(852)},//CircularSaw3
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(400)},//HitDrillAkvilon
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(402)},//HitDrillBakcker
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(404)},//LawnMower
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(406)},//PerforatedBakcker
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(408)},//Scissors
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(410)},//Screwdriver
				new IbayTemplate() {category = 6, item = Sing<GlobalLoader>.get.GetItem(412)},//Shovel
				new IbayTemplate() {category = 7, item = Sing<GlobalLoader>.get.GetItem(630)},//LaptopEntity1
				new IbayTemplate() {category = 7, item = Sing<GlobalLoader>.get.GetItem(631)},//LaptopEntity2
				new IbayTemplate() {category = 8, item = Sing<GlobalLoader>.get.GetItem(651)},//Mouse
				new IbayTemplate() {category = 8, item = Sing<GlobalLoader>.get.GetItem(650)},//Keyboard
			};

		// Rebuilds each entry through the two-argument constructor, so every template is produced
		// from its category and item rather than from the object-initializer alone.
		for (int i = 0; i < itemTemplates.Length; ++i)
		{
			itemTemplates[i] = new IbayTemplate(itemTemplates[i].category, itemTemplates[i].item);
		}

		// Caps the review list at ten by dropping the oldest first, destroying each dropped
		// review's image.
		reviews.Register(x=>
		{
			while(x.Count>10)
			{
				if (x[0].image != null) Destroy(x[0].image);
				x.RemoveAt(0);
			}
		});

		uianimer = new UIAnimer(this);

		// Any change to the listings fires ItemsChanged. The slot is read when the change happens,
		// so resetting the slots just below is not affected by this order.
		ibayitems.Register(x =>
		{
			eventacts[Event.ItemsChanged.ToInt()]();
		});

		for (int i = 0; i < eventacts.Length; ++i)
		{
			eventacts[i] = () => { };
		}

		phone = Sing<Phone>.get;

		// The basket receives the live listing list and the basket page.
		basket = IbayBasket.Create(basket_pref, ibayitems.Get(), basketList);
	}
	/// <summary>
	/// Removes overdue listings and credits each one's seller with a sale, then posts a fresh
	/// batch. Decrementing i after RemoveAt re-checks the element that slid into that index.
	/// </summary>
	private void UpdateDay()
	{
		ibayitems.Change(x =>
		{
			for(int i = 0; i < x.Count; ++i)
			{
				if(x[i].Overdued())
				{
					x[i].seller.sells++;
					x.RemoveAt(i);
					i--;
				}
			}
		});
		GenerateRandomItems();
	}

	float secondTimer;
	float timer = 0;
	/// <summary>
	/// The first refresh waits 30000 seconds; after each DayUpdate the wait is 100 to 400 seconds.
	/// </summary>
	float waiter = 30000;
	private void FixedUpdate()
	{
		// Subscribers receive the actual accumulated time, which is just over one second.
		secondTimer += Time.fixedDeltaTime;
		if (secondTimer > 1f)
		{
			timeUpdater.Invoke(secondTimer);
			secondTimer = 0f;
		}

		timer += Time.fixedDeltaTime;
		// A timer refresh does not reset to the short wait; it restores the 30000-second wait
		// until the next DayUpdate.
		if (timer > waiter)
		{
			UpdateDay();
			waiter = 30000;
			timer = 0;
		}
	}

	/// <summary>
	/// Performs a linear search by item id. On a match, textid is 300 plus the category (category 3
	/// gives 303) and templateid is the template's index. Otherwise all three values are -1.
	/// </summary>
	public int GetCategory(Item itm, out int textid, out int templateid)
	{
		textid = -1;
		templateid = -1;
		for (int i = 0; i < itemTemplates.Length; ++i)
		{
			if(itemTemplates[i].item.getId == itm.getId)
			{
				textid = 300 + itemTemplates[i].category;
				templateid = i;
				return itemTemplates[i].category;
			}
		}
		return -1;
	}

	/// <summary>
	/// Adds listings and never removes any. The budget is half the average daily income: the seed
	/// window [100,100,100] gives 300/3/2 = 50. Up to nine templates are picked at random, then up
	/// to ten more from those priced at most max(16, budget), so a template can appear twice. Each
	/// listing gets a random seller, which requires sellers to be built first.
	/// </summary>
	public void GenerateRandomItems()
	{
		int avMoney = everyDayIncome.Sum() / everyDayIncome.Count / 2;

		int randomCount = Mathf.Min(9, itemTemplates.Length);
		var templates = itemTemplates.SelectRandom(randomCount);
		var anotherTemplates = itemTemplates.Where(x => x.price <= 16 || !(x.price > avMoney));
		randomCount = Mathf.Min(anotherTemplates.Count(), 10);
		templates.AddRange(anotherTemplates.SelectRandom(randomCount));
		ibayitems.Change(x =>
		{
			for (int i = 0; i < templates.Count; ++i)
			{
				x.Add(new IbayItem(this, templates[i], sellers.random()));
			}
		});
	}
	public void Notify(string text, string sender, bool sounded)
	{
		phone.Notify(this, text, sender, sounded);
	}

	/// <summary>
	/// Moves purchased listings into the bought list in one list change, then lets each item run
	/// its own purchase step.
	/// </summary>
	public void AddBuyedItems(IbayItem[] range)
	{
		buyedItems.AddRange(range);
		ibayitems.Change(x => range.Modify(y => x.Remove(y)));
		range.Modify(x => x.BuyByOwn());
	}

	/// <summary>
	/// Only items not yet sent match a ship code.
	/// </summary>
	public SellItem FindSellItemCode( string code )
	{
		for( int i = 0; i < mySellItems.Count; ++i )
		{
			if( !mySellItems[i].sended && mySellItems[i].GetShipCode() == code )
				return mySellItems[i];
		}

		return null;
	}
	/// <summary>
	/// Takes the first item with the code whether or not it was already sent. It returns false when
	/// no code matches, because &amp;&amp; skips Send in that case.
	/// </summary>
	public bool SendItem( string shipcode , IbaySold sold)
	{
		int idx = mySellItems.Get().FindIndex( x => x.GetShipCode() == shipcode );
		return idx != -1 && mySellItems[ idx ].Send(sold);
	}

	/// <summary>
	/// Stores the fine, then notifies the phone and adds an entry to the notifications page.
	/// </summary>
	public void AddFine(IbayFine fine)
	{
		fines.Change(x=>x.Add(fine));
		Notify(Language.ReadSentence(67, true), Language.ReadSentence(21, true), false);
		getNotify.AddFineNotify(fine);
	}

	public void RemoveSellItem(SellItem item)
	{
		item.Remove();
		mySellItems.Change(x => x.Remove(item));
	}

	/// <summary>
	/// The item is removed and dropped from the bought list only if Take reports success.
	/// </summary>
	public void TakeDeliveredItem(IbayItem item)
	{
		if (item.Take())
		{
			item.Remove();
			buyedItems.Remove(item);
		}
	}
	/// <summary>
	/// Charges seven per unit of the largest dimension, rounded and clamped to 2–12. For example,
	/// size (0.5, 1.2, 0.3) gives 8.4, which rounds to 8.
	/// </summary>
	public int CalculateDeliveryPrice(Vector3 size) => Mathf.Clamp(Mathf.RoundToInt(Mathf.Max( size.x, size.y, size.z ) * 7), 2, 12);
	/// <summary>
	/// Divides the item's worth, which is durability times normal price but never below the minimum
	/// price, by the asking price. For durability 0.5, normal price 40, minimum 10 and asking price
	/// 25, the result is max(20, 10)/25 = 0.8.
	/// </summary>
	public static float DurabilityMatch(IbaySold sold, int price) => Mathf.Max(sold.Durability() * sold.normalPrice, sold.minPrice) / price;

	/// <summary>
	/// Sales experience saturates at ten sales. With none the result is 0.5. At ten or more it is
	/// 0.1 to 1 depending on rating. For example, 5 sales with rating 4 gives an inner value of
	/// 0.82, and lerp(0.5, 0.82, 0.5) = 0.66.
	/// </summary>
	public float SellingPower()
	{
		float amount = Mathf.Clamp01(mySells / 10f);
		float normRating = myrating / maxRatingValue;
		return Mathf.Lerp(0.5f, Mathf.Lerp(0.1f, 1f, normRating), amount);
	}

	public PFCategories categories;
	public PFItemDescription descriptor;
	public PFSaves saves;
	public PF_Basket basketList;
	public PFTracking tracking;
	public PFReviews reviewList;
	public PFSetAdvert setAdvert;
	public PF_GetAdvert getAdvert;
	public PF_Fines getFines;
	public PageNotify getNotify;

	public void PlayShot(AudioClip clip)
	{
		phone.PlayShot(clip);
	}
	public void PlayShot(AudioClip clip, float volume)
	{
		phone.PlayShot(clip, volume);
	}

	private void InitSellers()
	{
		// Keeps an existing array of more than two sellers. Otherwise it builds 22 sellers, each
		// from a text id and a starting rating.
		if(sellers != null && sellers.Length > 2) return;
		sellers = new Seller[22];
		sellers[0] = new Seller(600, 4.2f);
		sellers[1] = new Seller(601, 3.2f);
		sellers[2] = new Seller(602, 2.9f);
		sellers[3] = new Seller(603, 4.1f);
		sellers[4] = new Seller(604, 3.7f);
		sellers[5] = new Seller(605, 4.4f);
		sellers[6] = new Seller(606, 3.9f);
		sellers[7] = new Seller(607, 3.7f);
		sellers[8] = new Seller(608, 2.7f);
		sellers[9] = new Seller(609, 4.6f);
		sellers[10] = new Seller(610, 3.6f);
		sellers[11] = new Seller(611, 3.2f);
		sellers[12] = new Seller(612, 4f);
		sellers[13] = new Seller(613, 3f);
		sellers[14] = new Seller(614, 4.2f);
		sellers[15] = new Seller(615, 3.4f);
		sellers[16] = new Seller(616, 3.1f);
		sellers[17] = new Seller(617, 3.6f);
		sellers[18] = new Seller(618, 2.8f);
		sellers[19] = new Seller(619, 2.6f);
		sellers[20] = new Seller(620, 2.8f);
		sellers[21] = new Seller(621, 3.4f);
	}

	private void Start()
	{
		InitSellers();
		Sing<DayCycle>.get.RegisterSelf(this);
		// Looks up children by fixed names, so renaming these objects in the hierarchy breaks
		// Start.
		lowpanel = window.transform.Find("lowpanel");
		finder = lowpanel.Find("finder").GetComponent<label>();
		profile = lowpanel.Find("profile").GetComponent<label>();
		notific = lowpanel.Find("notific").GetComponent<label>();
		sells = lowpanel.Find("sells").GetComponent<label>();
		pageFind = window.transform.Find("pageFind").GetComponent<PageFind>();
		pageProfile = window.transform.Find("pageProfile");
		pageSells = window.transform.Find("pageSells");
		pageNotify = window.transform.Find("pageNotify"); 
		label[] tabs = new label[] { finder, profile, notific, sells };
		Transform[] pages = new Transform[] { pageFind.transform, pageProfile, pageNotify, pageSells };
		// Each tab greys all tabs and hides their pages, then highlights itself and shows its own
		// page. tabs and pages must stay index-aligned.
		tabs.Modify((x, id) =>
		{
			x.OnClick.AddListener(() =>
			{
				tabs.Modify((y, i) => {
					y.transform.GetChild(0).GetComponent<Image>().color = new Color(0.44f, 0.44f, 0.44f); 
					pages[i].gameObject.SetActive(false); }
				);
				x.transform.GetChild(0).GetComponent<Image>().color = Color.blue;
				pages[id].gameObject.SetActive(true);
			});
		});
		// This must follow InitSellers, because each listing picks a random seller.
		GenerateRandomItems();
	}
	private void OnDestroy()
	{
		var day = Sing<DayCycle>.get;
		// The day cycle may already be gone during shutdown, hence the null check.
		if (day != null) day.UnRegisterSelf(this);
	}
	/// <summary>
	/// Shifts the income window and records today's gain, clamped at zero: a baseline of 500 and a
	/// current total of 620 push 120. It then resets the baseline and the refresh timer, posts
	/// listings, and sets the next timed refresh to 100–400 seconds.
	/// </summary>
	public void DayUpdate(int day)
	{
		everyDayIncome.RemoveAt(0);
		var money = Sing<Money>.get;
		int todayMoney = (int)(money.cardmoney.val + money.walletmoney.val);
		everyDayIncome.Add( Mathf.Max(todayMoney - lastDayMoney, 0) );
		lastDayMoney = todayMoney;
		timer = 0;
		GenerateRandomItems();
		waiter = UnityEngine.Random.Range(100, 400);
	}


	/// <summary>
	/// A value snapshot of sales count and rating, built anew on each personalData read.
	/// </summary>
	public struct PersonalData
	{
		public int mySells;
		public float myRating;
		public PersonalData(int mySells, float myRating)
		{
			this.mySells = mySells; this.myRating = myRating;
		}
	}
}

/// <summary>
/// Renders a sprite map as one quad whose UVs are the visible window, and supports scroll-zoom
/// around the cursor and drag panning.
/// </summary>
public class MapDrawer : MaskableGraphic , IScrollHandler , IDragHandler
{
	/// <summary>
	/// Two corners of the mapped world area: x runs from element 0 to element 1, and z runs from
	/// element 1 to element 0.
	/// </summary>
	[SerializeField] private Transform[] worldBounds;
	[Serializable] private struct Point
	{
		public Image imag;
		public Transform pivot;
	}
	[SerializeField] private Point[] points;

	[SerializeField] private Sprite mapTex;

	/// <summary>
	/// Zoom sizes are fractions of the texture in UV space; 1 shows the whole map.
	/// </summary>
	private Vector2 maxZoomSize = new Vector2(1, 1);
	private Vector2 minZoomSize = new Vector2(0.1f, 0.1f);

	private Vector2 currentZoomSize = new Vector2(0.35f, 0.35f);
	private Vector2 currentZoomPosition = new Vector2(0.5f, 0.5f);

	public override Texture mainTexture => mapTex.texture;

	/// <summary>
	/// Normalizes the world x and z between the bounds, then lerps into the sprite's inner
	/// rectangle without clamping. With bounds x from 0 to 100 and an inner range of 0.1 to 0.9, x
	/// = 25 gives 0.25, which maps to 0.3.
	/// </summary>
	Vector2 GetMapPosition(Vector3 pos)
	{
		float mx = worldBounds[1].position.x - worldBounds[0].position.x;
		float mz = worldBounds[0].position.z - worldBounds[1].position.z;

		var v = new Vector2((pos.x - worldBounds[0].position.x) / mx, (pos.z - worldBounds[1].position.z) / mz);
		return new Vector2(Mathf.LerpUnclamped(borderNormalized.x, borderNormalized.z, v.x) , Mathf.LerpUnclamped(borderNormalized.y, borderNormalized.w, v.y));
	}

	Player pl;
	Vector4 borderNormalized;
	protected override void Awake()
	{
		// Converts the sprite border in pixels (left, bottom, right, top) into UV: x and y are the
		// inner minimum, z and w the inner maximum.
		borderNormalized = new Vector4(mapTex.border.x / mapTex.texture.width, mapTex.border.y / mapTex.texture.height, 1 - mapTex.border.z / mapTex.texture.width, 1 - mapTex.border.w / mapTex.texture.height);
		base.Awake();
		pl = Sing<Player>.get;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Each time the map opens, it resets to a 0.3 window centred on the player.
		SetZoom(new Vector2(0.3f, 0.3f));
		SetZoomPosition(GetMapPosition(pl.transform.position));
		UpdateView();
	}

	/// <summary>
	/// Keeps the whole window inside [0,1]. With a size of 0.3, the centre is held between 0.15 and
	/// 0.85.
	/// </summary>
	private void SetZoomPosition(Vector2 newPos)
	{
		currentZoomPosition.x = Mathf.Clamp(newPos.x, currentZoomSize.x * 0.5f, 1 - currentZoomSize.x * 0.5f);
		currentZoomPosition.y = Mathf.Clamp(newPos.y, currentZoomSize.y * 0.5f, 1 - currentZoomSize.y * 0.5f);
	}

	/// <summary>
	/// Clamps each axis of the zoom size to between 0.1 and 1.
	/// </summary>
	private void SetZoom(Vector2 newZoom)
	{
		currentZoomSize = Vector2.Min(newZoom, maxZoomSize);
		currentZoomSize = Vector2.Max(currentZoomSize, minZoomSize);
	}

	float resetTimer = 0;

	Vector3 prevPos;
	private void FixedUpdate()
	{
		resetTimer += Time.fixedDeltaTime;

		// Once a second has passed since the last scroll or drag, the view re-centres on the
		// player every fixed step the player moves faster than 0.1 units per second. Speed is the
		// distance covered over one step.
		if (resetTimer > 1f)
		{
			if ((pl.transform.position - prevPos).magnitude / Time.fixedDeltaTime > 0.1f)
			{
				SetZoom(new Vector2(0.3f, 0.3f));
				SetZoomPosition(GetMapPosition(pl.transform.position));
			}
		}

		prevPos = pl.transform.position;

		// Rebuilds the mesh and markers every fixed step.
		UpdateView();
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		base.OnPopulateMesh(vh);
		vh.Clear();
		Vector2 halfSize = rectTransform.sizeDelta * 0.5f;

		// Corners run bottom-left, top-left, top-right, bottom-right. Each UV is the window centre
		// plus or minus half the window size.
		vh.AddVert(new UIVertex() { color = color, position = new Vector3(-halfSize.x, -halfSize.y), uv0 = currentZoomPosition - currentZoomSize * 0.5f});
		vh.AddVert(new UIVertex() { color = color, position = new Vector3(-halfSize.x, halfSize.y), uv0 = currentZoomPosition + new Vector2(-currentZoomSize.x * 0.5f, currentZoomSize.y * 0.5f) });
		vh.AddVert(new UIVertex() { color = color, position = new Vector3(halfSize.x, halfSize.y), uv0 = currentZoomPosition + new Vector2(currentZoomSize.x * 0.5f, currentZoomSize.y * 0.5f) });
		vh.AddVert(new UIVertex() { color = color, position = new Vector3(halfSize.x, -halfSize.y), uv0 = currentZoomPosition + new Vector2(currentZoomSize.x * 0.5f, -currentZoomSize.y * 0.5f) });

		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(0, 2, 3);
	}

	/// <summary>
	/// Converts each visible marker's UV into its position within the window (0 to 1), then into -1
	/// to 1, then into local pixels of this rect. A marker at the window centre lands at (0, 0).
	/// </summary>
	private void UpdatePoints()
	{
		for (int i = 0; i < drawPoints.Count; ++i)
		{
			Vector2 p = GetMapPosition(drawPoints[i].pivot.position);

			p = (p - (currentZoomPosition - currentZoomSize * 0.5f)) / currentZoomSize;
			p = p * 2 - Vector2.one;
			drawPoints[i].imag.rectTransform.localPosition = new Vector3(p.x * 0.5f * rectTransform.sizeDelta.x, p.y * 0.5f * rectTransform.sizeDelta.y);
		}
	}

	public void UpdateView()
	{
		SetVerticesDirty();
		SetMaterialDirty();
		UpdatePoints();
		UpdateVision();
	}
	List<Point> drawPoints = new List<Point>();
	bool visionUpdated = false;
	private void UpdateVision()
	{
		// The flag allows only one deferred refresh pending at a time; later calls are dropped
		// until it runs.
		if (visionUpdated) return;

		visionUpdated = true;
		Utils.LateStart(10, () =>
		{
			drawPoints.Clear();
			Vector2 pos;
			Vector2 up = currentZoomPosition + currentZoomSize * 0.5f;
			Vector2 down = currentZoomPosition - currentZoomSize * 0.5f;
			for (int i = 0; i < points.Length; ++i)
			{
				pos = GetMapPosition(points[i].pivot.position);
				// Markers outside the current window are hidden and left out of drawPoints, so
				// UpdatePoints only moves visible ones.
				if (pos.x >= down.x && pos.x <= up.x && pos.y >= down.y && pos.y <= up.y)
				{
					points[i].imag.enabled = true;
					drawPoints.Add(points[i]);
				}
				else
				{
					points[i].imag.enabled = false;
				}
			}
			UpdatePoints();
			
			visionUpdated = false;
		});
	}

	public void OnScroll(UnityEngine.EventSystems.PointerEventData eventData)
	{
		resetTimer = 0;
		Vector2 localPos, prevPoint, nextPoint;
		Vector2 size = rectTransform.sizeDelta;
		// Turns the cursor into a 0–1 position across the rect. prevPoint and nextPoint are the
		// map UVs under the cursor before and after zooming.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, pl.cam, out localPos);
		localPos.x = (localPos.x + size.x / 2) / size.x;
		localPos.y = (localPos.y + size.y / 2) / size.y;

		prevPoint.x = currentZoomPosition.x + (localPos.x * 2 - 1) * currentZoomSize.x * 0.5f;
		prevPoint.y = currentZoomPosition.y + (localPos.y * 2 - 1) * currentZoomSize.y * 0.5f;

		// Scrolling up gives a negative delta, which shrinks the window and zooms in. The step
		// scales with frame time.
		float delta = -eventData.scrollDelta.y;
		float zoom = Time.deltaTime * 10 * delta;

		SetZoom(currentZoomSize + maxZoomSize * zoom);

		nextPoint.x = currentZoomPosition.x + (localPos.x * 2 - 1) * currentZoomSize.x * 0.5f;
		nextPoint.y = currentZoomPosition.y + (localPos.y * 2 - 1) * currentZoomSize.y * 0.5f;

		// Shifts by the drift of the point under the cursor so that point stays under the cursor
		// while zooming.
		SetZoomPosition(currentZoomPosition - (nextPoint - prevPoint));

		UpdateView();
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		resetTimer = 0;
		// Uses the pointer movement as a fraction of the screen, negated so the map follows the
		// pointer. It is scaled by twice the window width on both axes.
		Vector2 newPoint = Vector2.Scale(-eventData.delta, new Vector2(1f / Screen.width, 1f / Screen.height)) * currentZoomSize.x * 2;
		SetZoomPosition(currentZoomPosition + newPoint);
		UpdateView();
	}
}

public class MapPage : MonoBehaviour
{

}
