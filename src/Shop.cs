/*
 * Runs a shop counter. Picked shop items are copied as plain mesh objects onto a display surface,
 * where a bin packer checks that they fit. Buy charges the summed price and then spawns real
 * copies of the items, either at a spawn place or in baskets. The boxItems list is the cart, and
 * each entry holds a display copy, its source item and its price. After purchase the coroutines
 * create the items frozen, pack them in layers or across extra baskets one frame apart, and
 * unfreeze them at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Shop : MonoBehaviour
{
	public Transform stole;
	public Vector2 packSize = new Vector2(0.7f, 2.2f);

	[SerializeField]
	private float basketHeight = 0.45f;

	public bool useBaskets;

	public bool checkPlace;

	private SingleCoroutine singCorut;

	public Transform basketSpawner;

	public GameObject basket;

	public Vector3 basketRot;

	public Vector3 offset;

	private List<ToBoxItem> boxItems = new List<ToBoxItem>();

	[Header("Use if basket spawner dont use")]
	public Transform spawnPlace;

	public MeshRenderer spawnChecker;

	private BinPacking currentPacker;

	private void Awake()
	{
		singCorut = new SingleCoroutine(this);
	}

	private void Start()
	{
		UpdatePlate();
	}

	private void SpawnItems()
	{
		if (boxItems.Count <= 0)
		{
			return;
		}
		currentPacker.Start(stole.transform.position, 0.4f, packSize, boxItems.Select((ToBoxItem x) => x.rend).ToArray());
		List<MeshRenderer> leftItems = new List<MeshRenderer> { };
		List<BinPacking.PutArea> putters = new List<BinPacking.PutArea> { };
		currentPacker.PackItems(out leftItems, out putters);
	}

	private void UpdatePlate()
	{
		// Resets the packer to a fresh default value, and SpawnItems then restarts it with every
		// display copy still in the cart, so removing an item lays out the rest again.
		currentPacker = default(BinPacking);
		SpawnItems();
	}

	public void RemoveBoxItem(ToBoxItem itm)
	{
		boxItems.Remove(itm);
		Object.Destroy(itm.gameObject);
		UpdatePlate();
	}

	public bool ToBox(Item itm, Shopitem source)
	{
		MeshFilter filter = itm.GetComponentInChildren<MeshFilter>(includeInactive: true);
		Mesh mesh = filter.sharedMesh;
		MeshRenderer itemRenderer = itm.GetComponentInChildren<MeshRenderer>(includeInactive: true);
		Material sharedMaterial = itemRenderer.sharedMaterial;
		// The display copy shares the item's mesh and material but carries no Item component; it
		// gets a box collider and the interact tag so it can be selected on the counter.
		GameObject copy = new GameObject("shopitmm");
		copy.AddComponent<MeshFilter>().sharedMesh = mesh;
		MeshRenderer meshRenderer = copy.AddComponent<MeshRenderer>();
		meshRenderer.transform.localScale = itm.transform.localScale;
		meshRenderer.transform.rotation = itm.transform.rotation;
		meshRenderer.gameObject.tag = Tags.interact;
		meshRenderer.gameObject.AddComponent<BoxCollider>();
		meshRenderer.sharedMaterial = sharedMaterial;
		// When nothing has started the packer yet, it is started with this copy alone, so that Add
		// below has a packing state to check against.
		if (!currentPacker.started)
		{
			currentPacker.Start(stole.transform.position, 0.4f, packSize, new MeshRenderer[1] { meshRenderer });
		}
		// If the packer reports no room, an error is shown, the copy is destroyed and the cart
		// stays unchanged.
		if (!currentPacker.Add(meshRenderer))
		{
			Sing<ErrorHandler>.get.ShowError(5100, ErrorType.Neutral, false);
			Object.Destroy(meshRenderer.gameObject);
			return false;
		}
		ToBoxItem toBoxItem = meshRenderer.gameObject.AddComponent<ToBoxItem>();
		toBoxItem.Init(itm, source, meshRenderer, this);
		boxItems.Add(toBoxItem);
		UpdatePlate();
		return true;
	}

	public bool ToBox(int id, Shopitem source)
	{
		return ToBox(Sing<GlobalLoader>.get.GetItem(id), source);
	}

	private void OnDrawGizmos()
	{
	}

	private bool CheckSpawn()
	{
		if (!checkPlace)
		{
			return true;
		}
		Quaternion rotation = spawnChecker.transform.rotation;
		// As in Basket, the checker's unrotated extents are measured and its rotation restored;
		// the box is then tested against every layer with triggers ignored, and any overlap blocks
		// the purchase.
		spawnChecker.transform.eulerAngles = default(Vector3);
		Bounds bounds = spawnChecker.bounds;
		spawnChecker.transform.rotation = rotation;
		if (Physics.CheckBox(bounds.center, bounds.extents, spawnChecker.transform.rotation, int.MaxValue, QueryTriggerInteraction.Ignore))
		{
			return false;
		}
		return true;
	}

	private int GetAllPrice()
	{
		int sum = 0;
		for (int i = 0; i < boxItems.Count; i++)
		{
			sum += boxItems[i].price;
		}
		return sum;
	}

	private IEnumerator SpawnItemsOnPlace()
	{
		List<MeshRenderer> remainers = new List<MeshRenderer>();
		List<Item> newItems = new List<Item>();
		BinPacking packer = default(BinPacking);
		for (int i = 0; i < boxItems.Count; i++)
		{
			ToBoxItem toBoxItem = boxItems[i];
			Item item = Object.Instantiate(toBoxItem.id.gameObject).GetComponent<Item>();
			newItems.Add(item);
			item.Freeze();
			remainers.Add(item.GetComponentInChildren<MeshRenderer>(true));
			// The entry leaves the cart inside the loop, so i-- keeps the index on the entry that
			// moved into its place, and the loop ends with boxItems empty.
			boxItems.Remove(toBoxItem);
			Object.Destroy(toBoxItem.gameObject);
			i--;
		}
		// The cart is empty now, so the display packer is reset as well.
		currentPacker = default(BinPacking);
		packer.Start(spawnPlace.position, 0.45f, packSize, remainers.ToArray());
		packer.PackItems(out var leftItems, out var putters);
		// Leftovers are packed again each frame, each pass on top of what is placed already, until
		// everything is placed or a pass places nothing.
		for (int j = 0, n = remainers.Count; leftItems.Count > 0 && leftItems.Count < n; j++)
		{
			// Waits one frame between passes; for example, with 10 items and 4 left after the
			// first pass, another pass runs, but if that pass still leaves 4 the loop stops with
			// them unplaced.
			yield return null;
			n = leftItems.Count;
			Vector3 pos = spawnPlace.position;
			// Each new layer starts at the highest top among the renderers already placed.
			pos.y = remainers.Except(leftItems).Max((MeshRenderer x) => x.bounds.max.y);
			packer.Start(pos, 0.45f, packSize, leftItems.ToArray());
			packer.PackItems(out leftItems, out putters);
		}
		Utils.Modify(newItems, delegate(Item x)
		{
			x.Unfreeze();
		});
	}

	private IEnumerator SpawnItemsInBaskets()
	{
		List<MeshRenderer> remainers = new List<MeshRenderer>();
		List<Item> newItems = new List<Item>();
		BinPacking packer = default(BinPacking);
		Basket basket = Object.Instantiate(this.basket, basketSpawner.transform.position, Quaternion.identity).GetComponentInChildren<Basket>();
		for (int i = 0; i < boxItems.Count; i++)
		{
			ToBoxItem toBoxItem = boxItems[i];
			Item item = Object.Instantiate(toBoxItem.id.gameObject).GetComponent<Item>();
			newItems.Add(item);
			item.Freeze();
			remainers.Add(item.GetComponentInChildren<MeshRenderer>(true));
			boxItems.Remove(toBoxItem);
			Object.Destroy(toBoxItem.gameObject);
			i--;
		}
		currentPacker = default(BinPacking);
		// The first basket is packed using its own spawn point and area, with the shop's
		// basketHeight.
		packer.Start(basket.itemSpawner.transform.position, basketHeight, basket.area, remainers.ToArray());
		packer.PackItems(out var leftItems, out var putters);
		basket.transform.eulerAngles = basketRot;
		// Overflow baskets follow until everything is placed or a basket takes nothing.
		for (int j = 0, n = remainers.Count; leftItems.Count > 0 && leftItems.Count < n; j++)
		{
			yield return null;
			n = leftItems.Count;
			// Extra basket j+1 is placed offset * (j + 1) from the spawner, so with offset (1,0,0)
			// the second extra basket stands 2 units along x.
			basket = Object.Instantiate(this.basket, basketSpawner.transform.position + offset * (j + 1), Quaternion.identity).GetComponentInChildren<Basket>();
			packer.Start(basket.itemSpawner.transform.position, basketHeight, basket.area, leftItems.ToArray());
			packer.PackItems(out leftItems, out putters);
			basket.transform.eulerAngles = basketRot;
		}
		Utils.Modify(newItems, delegate(Item x)
		{
			x.Unfreeze();
		});
	}

	public void Buy()
	{
		// Checks run in order: an empty cart first, then the spawn area; money is requested only
		// when both pass.
		if (boxItems.Count == 0)
		{
			Sing<ErrorHandler>.get.ShowError(8802, ErrorType.Neutral, false);
			return;
		}
		if (!CheckSpawn())
		{
			Sing<ErrorHandler>.get.ShowError(8801, ErrorType.Neutral, false);
			return;
		}
		// The price is handed over as a function, so the cart is summed only when Money calls it,
		// and spawning starts only when the callback reports true.
		Sing<Money>.get.Buy(() => GetAllPrice(), delegate(bool x)
		{
			if (x)
			{
				if (useBaskets)
				{
					StartCoroutine(SpawnItemsInBaskets());
				}
				else
				{
					StartCoroutine(SpawnItemsOnPlace());
				}
			}
		});
	}
}
