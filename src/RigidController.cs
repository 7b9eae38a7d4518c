/*
 * Moves a rigidbody that has a capsule collider by setting its velocity directly, and reports
 * grounding with a downward ray cast from the configured center.
 */
using UnityEngine;

public class RigidController : MonoBehaviour
{
	public float height;

	public float radius;

	public Vector3 center;

	private Rigidbody rigid;

	private CapsuleCollider coll;

	public Collider collider_ => coll;

	private void Awake()
	{
		rigid = GetComponent<Rigidbody>();
		coll = GetComponent<CapsuleCollider>();
		rigid.velocity = -Vector3.up * 30000f;
	}

	public bool isGrounded
	{
		get
		{
			RaycastHit hitInfo;
			// The ray reaches half the height plus 0.12, so with a height of 2 it finds ground up
			// to 1.12 below the center.
			return Physics.Raycast(new Ray(base.transform.position + center, Vector3.down), out hitInfo, 0.5f * height + 0.12f);
		}
	}

	public void Enable()
	{
		coll.isTrigger = false;
	}

	public void Disable()
	{
		coll.isTrigger = true;
	}

	public void Move(Vector3 direction)
	{
		rigid.velocity = direction * rigid.mass * 10f;
	}
}
