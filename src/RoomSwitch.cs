/*
 * Toggles a light when the player's interaction ray hits the switch within castDistance. On each
 * toggle it swaps the switch mesh, plays the on or off sound and updates the highlight prompt.
 * Start builds two prompt code sets, index 0 for off and index 1 for on, and begins with
 * everything off.
 */
using UnityEngine;

public class RoomSwitch : Raycast
{
	[SerializeField]
	private Mesh onState;

	[SerializeField]
	private Mesh offState;

	private bool lightEnabled;

	private MeshFilter filter;

	private ItemHighlight highlighter;

	private ItemDescriptor.Code[][] cachedCodes;

	private Player pl;

	[SerializeField]
	private AudioClip onSound;

	[SerializeField]
	private AudioClip offSound;

	[SerializeField]
	private Light light;

	private float castDistance = 1.5f;

	private void Start()
	{
		pl = Sing<Player>.get;
		filter = GetComponent<MeshFilter>();
		highlighter=gameObject.AddComponent<ItemHighlight>();
		highlighter.outlined = false;
		cachedCodes = new ItemDescriptor.Code[2][]
		{
			new ItemDescriptor.Code[1]
			{
				new ItemDescriptor.Code(8811, "Interact")
			},
			new ItemDescriptor.Code[1]
			{
				new ItemDescriptor.Code(8812, "Interact")
			}
		};
		highlighter.SetData(castDistance, cachedCodes[0], CursorType.Light, manualtags);
		lightEnabled = false;
		light.enabled = false;
		filter.sharedMesh = offState;
	}

	private void Enable(bool state)
	{
		// Asking for the state already held does nothing, so no sound plays and the prompt stays
		// as it is.
		if (lightEnabled != state)
		{
			lightEnabled = state;
			if (lightEnabled)
			{
				light.enabled = true;
				pl.PlaySound(onSound, 0.18f);
				filter.sharedMesh = onState;
				highlighter.UpdateData(cachedCodes[1], CursorType.Light);
			}
			else
			{
				light.enabled = false;
				pl.PlaySound(offSound, 0.18f);
				filter.sharedMesh = offState;
				highlighter.UpdateData(cachedCodes[0], CursorType.Light);
			}
		}
	}

	public override void OnRaycast(float dist)
	{
		if (!(dist > castDistance))
		{
			Enable(!lightEnabled);
		}
	}
}
