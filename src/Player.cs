/*
 * Each Update runs in a fixed order: walk, cast past the held item, end the old look, build the
 * prompt, interact or put down, then drive the held item's receivers. The held item, its receivers
 * and the busy flags are the shared state; Take fills them, PutDown empties the hand, and both
 * refuse while any flag is set. Entering a car switches the controller off, and walking then goes
 * through the seat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: each frame he casts his camera's ray, interacts with the Raycast it meets, and holds
/// one item in his hand, whose CommandReceivers he drives.
/// </summary>
public class Player : MonoBehaviour, IBusy, ICarDriver
{
    public Camera cam;

    public CharacterController controller;

    public float castDistance = 3f;

    public float speed = 2f;

    private CarSalon seat;

    private AudioSource source;

    private Item current;

    /// <summary>
    /// Gathered once in Take; receivers added to the item later are not driven until it is taken
    /// again.
    /// </summary>
    private CommandReceiver[] receivers;

    /// <summary>
    /// The Raycast hit last frame and its distance, kept so that it gets EndRaycast once the ray
    /// leaves it.
    /// </summary>
    private Raycast looked;

    private float lookedDist;

    /// <summary>
    /// A set, so busying the same flag twice needs only one Free.
    /// </summary>
    private HashSet<ItemBusy> busyFlags = new HashSet<ItemBusy>();

    public IBusy busier => this;

    public string prompt { get; private set; }

    private void Awake()
    {
        cam = GetComponentInChildren<Camera>();
        controller = GetComponent<CharacterController>();
        source = GetComponent<AudioSource>();
        // The CarInner must be on this object, or this throws.
        GetComponent<CarInner>().Init(this);
    }

    public void PlaySound(AudioClip clip, float volume)
    {
        source.PlayOneShot(clip, volume);
    }

    public Item GetCurrentItem()
    {
        return current;
    }

    public Vector3 GetCameraFocusPosition(float distance)
    {
        return cam.transform.position + cam.transform.forward * distance;
    }

    /// <summary>
    /// The camera's ray, cast on past the held item.
    /// </summary>
    public bool PushCast(out RaycastHit hit, float distance)
    {
        Vector3 dir = cam.transform.forward;
        float passed = 0f;
        // Each round starts just past the last hit on the held item and shortens the remaining
        // range by the same amount. The 0.001 step keeps the next ray from starting on the same
        // surface. For example, with distance 3, the cup hit at 0.4 sends the next ray from 0.401
        // with range 2.599, and a wall met 1.1 along it is reported at 1.501.
        while (Physics.Raycast(cam.transform.position + dir * passed, dir, out hit, distance - passed))
        {
            // With nothing held, the first hit is taken as it is.
            if (current == null || !hit.collider.transform.IsChildOf(current.transform))
            {
                hit.distance += passed;
                return true;
            }
            passed += hit.distance + 0.001f;
        }
        return false;
    }

    public void Busy(ItemBusy flag)
    {
        busyFlags.Add(flag);
    }

    public void Free(ItemBusy flag)
    {
        busyFlags.Remove(flag);
    }

    /// <summary>
    /// His walking velocity in world space, from the movement keys, turned with the camera's yaw.
    /// </summary>
    public Vector3 wDirection => Quaternion.Euler(0f, cam.transform.eulerAngles.y, 0f) * new Vector3(Key(Controls.Right) - Key(Controls.Left), 0f, Key(Controls.Forward) - Key(Controls.Back)).normalized * speed;

    private static float Key(KeyCode code) => Input.GetKey(code) ? 1f : 0f;

    public void EnterCar(CarSalon salon, CarEntrance entrance)
    {
        // He is seated only when the salon accepts. The controller is then switched off, and Walk
        // sets his position directly.
        if (salon.EnterSeat(this))
        {
            seat = salon;
            controller.enabled = false;
        }
    }

    public void RejectCar(CarSalon salon, CarEntrance entrance)
    {
        if (salon.RejectSeat(this))
        {
            seat = null;
            controller.enabled = true;
            // The salon is given the capsule's height and centre together with the entrance's exit
            // point to choose where he stands.
            transform.position = salon.GetPosition(controller.height, controller.center, entrance.exitPoint.position);
        }
    }

    /// <summary>
    /// Standing he walks with his controller; seated, the salon gives his place on its seat row,
    /// unless it put him out.
    /// </summary>
    private void Walk()
    {
        if (seat == null)
        {
            controller.Move(wDirection * Time.deltaTime);
            return;
        }
        Vector3 place = seat.Move(this, transform.position, wDirection);
        // Checked again because after Move he may be out of the seat with seat cleared; the
        // returned place is then ignored.
        if (seat != null)
        {
            transform.position = seat.transform.TransformPoint(place);
        }
    }

    private void Update()
    {
        // Walks first, so this frame's ray starts from this frame's position.
        Walk();
        Raycast target = null;
        ItemHighlight highlight = null;
        if (PushCast(out RaycastHit hit, castDistance))
        {
            // Both are searched from the collider upward, so a child collider stands for its
            // parent. The Raycast and the ItemHighlight need not be on the same object.
            target = hit.collider.GetComponentInParent<Raycast>();
            highlight = hit.collider.GetComponentInParent<ItemHighlight>();
        }
        if (looked != null && looked != target)
        {
            // The old target gets last frame's distance, before looked is overwritten; this also
            // happens when the ray now meets nothing.
            looked.EndRaycast(lookedDist);
        }
        looked = target;
        lookedDist = hit.distance;
        prompt = highlight == null ? null : highlight.GetPrompt(hit.distance, this);
        if (target != null)
        {
            target.DuringCast(hit.distance);
            // Interaction wins over putting down. While a Raycast is under the ray, E goes to it
            // even with a full hand, and an Item's OnRaycast then reaches a Take that refuses.
            if (Input.GetKeyDown(Controls.Interact))
            {
                target.OnRaycast(hit.distance);
            }
        }
        else if (current != null && Input.GetKeyDown(Controls.Interact))
        {
            // The distance is capped at 1: 1 with no hit at all, or 0.6 when the ray meets
            // something without a Raycast 0.6 away.
            PutDown(hit.collider == null ? 1f : Mathf.Min(1f, hit.distance));
        }
        // Runs after interaction, so on the frame of Take the new item's receivers already see
        // this frame's keys, including E. On the frame of PutDown, nothing is driven.
        if (current != null)
        {
            foreach (CommandReceiver receiver in receivers)
            {
                receiver.OnUpdate();
                foreach (KeyCode code in receiver.kcodes)
                {
                    if (Input.GetKeyDown(code))
                    {
                        receiver.OnReceiveCommand(code, this, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the item into the free hand, frozen under the camera at its hand pose.
    /// </summary>
    public void Take(Item item)
    {
        // Refused while the hand is full or any busy flag is set; the item then stays where it is.
        if (current != null || busyFlags.Count > 0)
        {
            return;
        }
        receivers = item.GetComponentsInChildren<CommandReceiver>();
        // Sent while current is still null, so a receiver asking GetCurrentItem during attach or
        // transport gets null.
        SendTag(item, "attach");
        SendTag(item, "transport");
        current = item;
        item.busy = true;
        item.Freeze();
        // Frozen first, then parented under the camera, so from here on it turns with the view
        // instead of falling.
        item.transform.SetParent(cam.transform);
        item.transform.localPosition = item.handPos;
        item.transform.localRotation = Quaternion.Euler(item.handrot);
    }

    /// <summary>
    /// Puts the item down along the camera's ray, no farther than what the ray meets.
    /// </summary>
    private void PutDown(float distance)
    {
        // While busy, for example during Filling, the item stays in hand and nothing changes.
        if (busyFlags.Count > 0)
        {
            return;
        }
        Item item = current;
        // Cleared before the tags go out, so receivers handling detransport and unattach already
        // see an empty hand. The tags go out in the reverse of Take's order.
        current = null;
        item.transform.SetParent(null);
        item.transform.position = GetCameraFocusPosition(distance);
        // Only the camera's yaw is kept, so the item is set down upright whatever the pitch.
        item.transform.rotation = Quaternion.Euler(0f, cam.transform.eulerAngles.y, 0f);
        item.Unfreeze();
        item.busy = false;
        SendTag(item, "detransport");
        SendTag(item, "unattach");
    }

    private void SendTag(Item item, string tag)
    {
        foreach (CommandReceiver receiver in item.GetComponentsInChildren<CommandReceiver>())
        {
            // A receiver gets the tag once if its rTag lists it, even if it lists it twice.
            if (Array.IndexOf(receiver.rTag, tag) >= 0)
            {
                receiver.OnReceiveCommand(tag, this, null);
            }
        }
    }
}
