/*
 * Turns a shelf object into a buyable entry. When the interaction ray hits it within castDistance,
 * it asks the shop to add its item to the cart; on success it plays a pickup sound and hides
 * itself. Start takes the price from an IPricer component on the pricer object when one is given,
 * and sets up level-of-detail handling, a highlight prompt and a price display.
 */
using UnityEngine;

public class Shopitem : Raycast
{
	public interface IPricer
	{
		int shopPrice { get; }
	}

	public Shop shp;

	public int price;

	public GameObject pricer;

	public int id;

	public float castDistance = 2.2f;

	private bool inited;

	private ItemHighlight highlighter;

	private LODItem lditem;

	private PriceShower priceShower;

	[SerializeField]
	private Item customPref;

	private void Start()
	{
		if (pricer != null)
		{
			price = (pricer.GetComponent(typeof(IPricer)) as IPricer).shopPrice;
		}
		inited = true;
		lditem = gameObject.AddComponent<LODItem>();
		System.Collections.Generic.List<Component> list = new System.Collections.Generic.List<Component>();
		list.AddRange(GetComponentsInChildren<MeshRenderer>());
		list.AddRange(GetComponentsInChildren<Collider>());
		LODGroup lodGroup = GetComponent<LODGroup>();
		if (lodGroup != null)
		{
			list.Add(lodGroup);
		}
		lditem.beh = list.ToArray();
		highlighter=gameObject.AddComponent<ItemHighlight>();
		highlighter.SetData(castDistance, new ItemDescriptor.Code[1]
		{
			new ItemDescriptor.Code(8791, "Interact")
		}, CursorType.Take, manualtags);
		priceShower=gameObject.AddComponent<PriceShower>();
		priceShower.Init(price, castDistance);
	}

	public override void OnRaycast(float dist)
	{
		// A custom prefab is tried first; the id lookup is used only when no custom prefab is set
		// or the shop rejects it.
		if (inited && !(dist > castDistance) && ((customPref != null && shp.ToBox(customPref, this)) || shp.ToBox(id, this)))
		{
			Sing<Player>.get.PlaySound(Utils.random(MySounds.TakeItem), 0.3f);
			Rip();
		}
	}

	public void UnRip()
	{
		Utils.Modify(GetComponentsInChildren<MeshRenderer>(), delegate(MeshRenderer x)
		{
			x.enabled = true;
		});
		GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Rip and UnRip switch every child renderer, but only the collider on this object itself.
	/// </summary>
	public void Rip()
	{
		Utils.Modify(GetComponentsInChildren<MeshRenderer>(), delegate(MeshRenderer x)
		{
			x.enabled = false;
		});
		GetComponent<Collider>().enabled = false;
	}
}
