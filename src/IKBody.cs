/*
 * Turns each joint so that the vector from that joint to the last joint in the array points toward
 * the target, setting the resulting from-to rotation as the joint's local rotation.
 */
using UnityEngine;

public class IKBody
{
	public static void CalculatePoses(Transform[] joints, Vector3 target, Transform pointer, Quaternion[] strots)
	{
		for (int i = 0; i < joints.Length; i++)
		{
			Transform transform = joints[i];
			Vector3 from = joints[joints.Length - 1].position - transform.position;
			Vector3 to = target - transform.position;
			transform.localRotation = Quaternion.FromToRotation(from, to);
		}
	}
}
