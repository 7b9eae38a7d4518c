/*
 * Spins the object at a steady perSecRot degrees per second around its local Euler axes.
 */
using UnityEngine;

public class RoofFan : MonoBehaviour
{
	public Vector3 perSecRot;

	private void FixedUpdate()
	{
		base.transform.localEulerAngles += perSecRot * Time.fixedDeltaTime;
	}
}
