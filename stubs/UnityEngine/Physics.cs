// Stand-in for the Unity engine: colliders taken as world boxes, the queries over them, Rigidbody
// holding its values (nothing is simulated) and joints holding their settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // The local box that this collider covers; null where it takes the renderer's bounds.
        internal virtual Bounds? LocalBox => null;

        public Bounds bounds
        {
            get
            {
                var box = LocalBox;
                if (box == null)
                {
                    var r = GetComponent<Renderer>();
                    return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
                }
                return Renderer.WorldBox(transform, box.Value);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds? LocalBox => new Bounds(center, size);
        internal override void OnAdded()
        {
            var f = GetComponent<MeshFilter>();
            if (f != null && f.sharedMesh != null)
            {
                center = f.sharedMesh.bounds.center;
                size = f.sharedMesh.bounds.size;
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// The capsule is taken as its bounding box, so the corners outside the rounded shape still
        /// count in raycasts and overlaps, unlike Unity, which tests the true capsule. Radius 0.5
        /// and height 2 give a box of 1 by 2 by 1.
        /// </summary>
        internal override Bounds? LocalBox => new Bounds(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Bounds? LocalBox => new Bounds(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));
        public Vector3 velocity { get; private set; }

        public void Move(Vector3 motion)
        {
            // The motion is applied without any collision, so the controller passes through
            // colliders and returns nothing, unlike Unity, whose Move slides along colliders and
            // returns CollisionFlags.
            transform.position += motion;
            velocity = motion / Time.deltaTime;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 centerOfMass;
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }
        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                // Velocity changes at once here. In Unity, a force added with AddForce only takes
                // effect in the next physics step.
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// The position is ignored, so no spin results, unlike Unity, which also adds torque when
        /// the position is away from the center of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q) =>
            Engine.objects.Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            hit.distance = float.PositiveInfinity;
            direction = direction.normalized;
            foreach (var c in Colliders(layerMask, q))
            {
                float d = Enter(c.bounds, origin, direction);
                if (d <= maxDistance && d < hit.distance)
                {
                    hit.distance = d;
                    hit.point = origin + direction * d;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }

        // Distance along the ray to the box, infinity when it misses or starts inside it.
        static float Enter(Bounds b, Vector3 o, Vector3 d)
        {
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > 0 && near <= far ? near : float.PositiveInfinity;
        }

        // At distance 0 only: the colliders overlapping the box, taken as the world box around it.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance) =>
            Overlap(center, halfExtents, orientation, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).Select(c => new RaycastHit { collider = c }).ToArray();
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q) =>
            Overlap(center, halfExtents, orientation, layerMask, q).Any();

        /// <summary>
        /// An oriented box is widened to the axis-aligned box around it. A half-extent of (1, 0, 0)
        /// turned 45 degrees about y covers about 0.71 on both x and z, so this may report overlaps
        /// that Unity's oriented test would not.
        /// </summary>
        static IEnumerable<Collider> Overlap(Vector3 center, Vector3 half, Quaternion rot, int mask, QueryTriggerInteraction q)
        {
            Vector3 ext = default;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward) * half[i];
                ext += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
            }
            var box = new Bounds(center, ext * 2);
            return Colliders(mask, q).Where(c => c.bounds.Intersects(box));
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int n = 0;
            foreach (var c in Colliders(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                Bounds b = c.bounds;
                if (n < results.Length && (Vector3.Max(b.min, Vector3.Min(b.max, position)) - position).magnitude <= radius) results[n++] = c;
            }
            return n;
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add((a, b));
            else
            {
                ignored.Remove((a, b));
                ignored.Remove((b, a));
            }
        }
        public static bool GetIgnoreCollision(Collider a, Collider b) => ignored.Contains((a, b)) || ignored.Contains((b, a));
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class FixedJoint : Joint { }

    public struct JointLimits
    {
        public float min, max;
    }

    public class HingeJoint : Joint
    {
        public bool useLimits;
        public JointLimits limits;
    }

    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public struct JointDrive
    {
        public float positionSpring, positionDamper;
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public SoftJointLimit linearLimit;
        public Vector3 targetPosition;
        public JointDrive xDrive, yDrive, zDrive;
    }
}
