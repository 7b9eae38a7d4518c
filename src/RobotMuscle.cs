/*
 * Holds a rigidbody up on two spring legs. Each physics step casts a ray from each leg's touch
 * point along that leg's vector. On a hit, it pushes the body away from the ground at the hit
 * point with a spring force plus a damping force, and it bends that leg's two joints toward the
 * hit. Start caches each leg's joint chain, first child and then the leg itself, together with
 * their starting rotations. The lastlen field of each leg keeps the previous gap between steps and
 * is cleared when the ray misses.
 */
using UnityEngine;

public class RobotMuscle : MonoBehaviour
{
	[System.Serializable]
	public class LegData
	{
		[HideInInspector]
		public float lastlen;

		public Transform touchpoint;

		public Transform leg;

		[HideInInspector]
		public Vector3 hitpoint;

		[HideInInspector]
		public Vector3 vector;

		/// <summary>
		/// The force acts opposite to the ray direction, so once Start sets the ray straight down,
		/// the force pushes upward.
		/// </summary>
		public Vector3 forcevector => -vector;

		public LegData(Transform tchpoint, Transform lg, Vector3 vec)
		{
			touchpoint = tchpoint;
			leg = lg;
			vector = vec;
			lastlen = 0f;
		}
	}

	private Rigidbody rigid;

	public LegData left_leg;

	public LegData right_leg;

	public Transform pointer;

	private float maxdistance = 1.1f;

	private float heightdistance = 1.1f;

	private Transform[] leftik;

	private Transform[] rightik;

	private Quaternion[] l_strot;

	private Quaternion[] r_strot;

	private Rigidbody[] activerigids;

	private void Start()
	{
		rigid = GetComponent<Rigidbody>();
		activerigids = GetComponentsInChildren<Rigidbody>();
		left_leg.vector = Vector3.down;
		right_leg.vector = Vector3.down;
		leftik = new Transform[2]
		{
			left_leg.leg.GetChild(0),
			left_leg.leg
		};
		rightik = new Transform[2]
		{
			right_leg.leg.GetChild(0),
			right_leg.leg
		};
		l_strot = new Quaternion[2]
		{
			leftik[0].rotation,
			leftik[1].rotation
		};
		r_strot = new Quaternion[2]
		{
			rightik[0].rotation,
			rightik[1].rotation
		};
	}

	/// <summary>
	/// Mass-weighted average of the world centers of mass of every rigidbody under this object.
	/// </summary>
	private Vector3 GetCenterOfMass()
	{
		Vector3 allval = default(Vector3);
		float allweight = 0f;
		Utils.Modify(activerigids, delegate(Rigidbody x)
		{
			allweight += x.mass;
			allval += x.worldCenterOfMass * x.mass;
		});
		return allval / allweight;
	}

	private void FixedUpdate()
	{
		Vector3 velocity = rigid.velocity;
		if (Physics.Raycast(right_leg.touchpoint.position, right_leg.vector, out var hitInfo, maxdistance, -16389))
		{
			float gap = Mathf.Abs((hitInfo.point - right_leg.touchpoint.position).y);
			// The spring force falls linearly with the gap: 1400 at gap 0, 700 at 0.55, and 0 at
			// heightdistance 1.1, which is also the ray length.
			float spring = 1400f * (1f - gap / heightdistance);
			// Damping term from how fast the gap shrank since the last step; it is positive while
			// compressing, and none on the first step of a contact, when there is no last gap.
			float damping = right_leg.lastlen > 0f ? 200f * ((right_leg.lastlen - gap) / Time.fixedDeltaTime) : 0f;
			right_leg.lastlen = gap;
			right_leg.hitpoint = hitInfo.point;
			IKBody.CalculatePoses(rightik, hitInfo.point, pointer, r_strot);
			rigid.AddForceAtPosition(right_leg.forcevector * (spring + damping), hitInfo.point);
		}
		else
		{
			right_leg.lastlen = 0f;
		}
		if (Physics.Raycast(left_leg.touchpoint.position, left_leg.vector, out hitInfo, maxdistance, -16389))
		{
			float gap = Mathf.Abs((hitInfo.point - left_leg.touchpoint.position).y);
			float spring = 1400f * (1f - gap / heightdistance);
			float damping = left_leg.lastlen > 0f ? 200f * ((left_leg.lastlen - gap) / Time.fixedDeltaTime) : 0f;
			left_leg.lastlen = gap;
			left_leg.hitpoint = hitInfo.point;
			IKBody.CalculatePoses(leftik, hitInfo.point, pointer, l_strot);
			rigid.AddForceAtPosition(left_leg.forcevector * (spring + damping), hitInfo.point);
		}
		else
		{
			left_leg.lastlen = 0f;
		}
	}
}
