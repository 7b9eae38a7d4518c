using UnityEngine;

public class RoofFan : MonoBehaviour
{
	public Vector3 perSecRot;

	private void FixedUpdate()
	{
		// Uses smoothDeltaTime rather than fixedDeltaTime, so the spin rate follows the smoothed
		// frame time.
		base.transform.localEulerAngles += perSecRot * Time.smoothDeltaTime;
	}
}
