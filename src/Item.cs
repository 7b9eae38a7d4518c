/*
 * A takable Raycast: interacting with it calls the player's Take. Attach and UnAttach parent it
 * under another root. Freeze and Unfreeze switch its Rigidbody between kinematic and simulated,
 * and do nothing when there is none.
 */
using UnityEngine;

/// <summary>
/// Something the player takes into his hand: interacting with it while the hand is free takes it.
/// </summary>
public class Item : Raycast, Shopitem.IPricer
{
    public int id;

    /// <summary>
    /// The local position under the camera while held: 0.3 right, 0.25 down and 0.5 ahead.
    /// </summary>
    public Vector3 handPos = new Vector3(0.3f, -0.25f, 0.5f);

    public Vector3 handrot;

    [SerializeField]
    private int price;

    public int shopPrice => price;

    public int getId => id;

    public bool busy { get; set; }

    public float itemVolume
    {
        get
        {
            // The volume of the first renderer's world bounds; a 0.2 cube gives 0.008. It throws
            // when there is no renderer on the item or its children.
            Vector3 size = GetComponentInChildren<Renderer>().bounds.size;
            return size.x * size.y * size.z;
        }
    }

    public override void OnRaycast(float dist)
    {
        Sing<Player>.get.Take(this);
    }

    public void Attach(Transform root)
    {
        transform.SetParent(root);
        Freeze();
    }

    public void UnAttach(Transform root)
    {
        // Lets go only when the item hangs under this root, so another holder's parenting
        // survives; Unfreeze runs either way.
        if (transform.parent == root)
        {
            transform.SetParent(null);
        }
        Unfreeze();
    }

    public void Freeze()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;
        }
    }

    public void Unfreeze()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = false;
        }
    }
}
