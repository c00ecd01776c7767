// Stand-in for the Unity engine: physics queries (LayerMask, Ray, RaycastHit, Physics, Collider, BoxCollider, Collision).
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Layer names by layer index; EngineHost.Configure sets them.
        /// </summary>
        internal static string[] LayerNames = new string[0];

        /// <summary>
        /// One bit per layer.
        /// </summary>
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(LayerNames, layerName);
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.collider = collider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Collider collider { get; }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit along the ray.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        /// <summary>
        /// Every active, enabled box collider on a layer in the mask that the ray enters within maxDistance,
        /// nearest first. A ray that starts inside a box does not hit it, as in Unity.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in EngineHost.FindAll<BoxCollider>())
            {
                if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0 && box.Raycast(origin, direction, maxDistance, out RaycastHit hit))
                {
                    hits.Add(hit);
                }
            }

            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public class Collider : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;

        /// <summary>
        /// World-space box around the collider.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>
    /// A box of the given size around center, both in local space, so it moves, turns and scales with its transform.
    /// </summary>
    public sealed class BoxCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }

        [field: SerializeField]
        public Vector3 size { get; set; } = Vector3.one;

        private Vector3 WorldCenter => transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale);

        private Vector3 HalfSize
        {
            get
            {
                Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            }
        }

        public override Bounds bounds
        {
            get
            {
                Quaternion rotation = transform.rotation;
                Vector3 half = HalfSize;
                Vector3 ax = rotation * new Vector3(half.x, 0, 0);
                Vector3 ay = rotation * new Vector3(0, half.y, 0);
                Vector3 az = rotation * new Vector3(0, 0, half.z);
                Vector3 extents = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(WorldCenter, extents * 2);
            }
        }

        /// <summary>
        /// Slab test in the box's own axes; direction must be a unit vector.
        /// </summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Quaternion rotation = transform.rotation;
            Quaternion inverse = Quaternion.Inverse(rotation);
            Vector3 localOrigin = inverse * (origin - WorldCenter);
            Vector3 localDirection = inverse * direction;
            Vector3 half = HalfSize;

            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            Vector3 localNormal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(localOrigin, axis);
                float d = Axis(localDirection, axis);
                float h = Axis(half, axis);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > h)
                    {
                        return false;
                    }

                    continue;
                }

                float near = Math.Min((-h - o) / d, (h - o) / d);
                float far = Math.Max((-h - o) / d, (h - o) / d);
                if (near > enter)
                {
                    enter = near;
                    float side = d > 0 ? -1 : 1;
                    localNormal = axis == 0 ? new Vector3(side, 0, 0) : axis == 1 ? new Vector3(0, side, 0) : new Vector3(0, 0, side);
                }

                exit = Math.Min(exit, far);
            }

            if (enter > exit || enter < 0 || enter > maxDistance)
            {
                return false;
            }

            hit = new RaycastHit(origin + direction * enter, rotation * localNormal, enter, this);
            return true;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    /// <summary>
    /// What a rigidbody touched, passed to OnCollisionEnter.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }
}
