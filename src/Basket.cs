/*
 * Gathers small items that lie within the basket's mesh bounds and parents them to a root
 * transform, and releases them again on request. Commands tagged "attach" and "unattach" come in
 * through OnReceiveCommand and call LockBound or UnLockBound. The order list holds the items
 * attached by the last LockBound so they can be released later.
 */
using System.Collections.Generic;
using UnityEngine;

public class Basket : CommandReceiver
{
	public MeshRenderer rend;

	public Item rootItem;

	public Transform rootT;

	public Transform itemSpawner;

	public Vector2 area;

	private List<Item> order = new List<Item>();

	public override KeyCode[] kcodes => new KeyCode[0];

	public override string[] rTag => new string[2] { "attach", "unattach" };

	public void LockBound()
	{
		UnLockBound();
		order.Clear();
		// The bounds are measured with the renderer's rotation zeroed, so the axis-aligned box has
		// the mesh's unrotated size; the rotation is then restored and passed to the box cast so
		// the box lines up with the mesh.
		Quaternion rotation = rend.transform.rotation;
		rend.transform.eulerAngles = default(Vector3);
		Bounds bounds = rend.bounds;
		rend.transform.rotation = rotation;
		RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, base.transform.up, rend.transform.rotation, 0f);
		if (hits == null || hits.Length == 0)
		{
			return;
		}
		for (int i = 0; i < hits.Length; i++)
		{
			Item item = hits[i].transform.GetComponent<Item>();
			// An item qualifies only if its volume is at most 0.027, it is not a basket itself and
			// it is not busy.
			if (item != null && !(item.itemVolume > 0.027f) && item.GetComponent<Basket>() == null && !item.busy)
			{
				item.Attach(rootT);
				order.Add(item);
			}
		}
	}

	public override void OnReceiveCommand(string tag, object source, object arg)
	{
		switch (tag)
		{
		case "attach":
			LockBound();
			break;
		case "unattach":
			UnLockBound();
			break;
		}
	}

	public override void OnReceiveCommand(KeyCode code, object source, object arg)
	{
	}

	public void UnLockBound()
	{
		Utils.Modify(order, delegate(Item x)
		{
			if (x != null)
			{
				x.UnAttach(rootT);
			}
		});
	}
}
