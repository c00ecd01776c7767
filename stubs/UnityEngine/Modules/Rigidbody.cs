// Stand-in for the Unity engine: Rigidbody (per-frame integration of forces, gravity and spin) and ForceMode.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5,
    }

    /// <summary>
    /// Moves its transform each frame and sends OnCollisionEnter to its object when it starts touching another collider.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        private static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        [field: SerializeField]
        public bool isKinematic { get; set; }

        /// <summary>
        /// Spin cap in radians per second.
        /// </summary>
        [field: SerializeField]
        public float maxAngularVelocity { get; set; } = 7;

        private Vector3 acceleration;
        private Vector3 angularAcceleration;
        private HashSet<Collider> touching = new HashSet<Collider>();
        private int lastFrame = -1;

        /// <summary>
        /// Torque about the body's own axes as ForceMode.Acceleration (the one mode the game passes): it acts over the
        /// next frame.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularAcceleration += transform.rotation * torque;
        }

        /// <summary>
        /// A force (ForceMode.Force on a mass of 1, acting over the next frame) away from explosionPosition, falling
        /// off linearly to nothing at explosionRadius (a radius of 0 reaches everywhere). The direction is taken from
        /// upwardsModifier below the explosion, which adds lift.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, explosionPosition);
            if (explosionRadius > 0 && distance > explosionRadius)
            {
                return;
            }

            float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            Vector3 direction = (position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            acceleration += direction * (explosionForce * falloff);
        }

        internal override void EngineUpdate()
        {
            // Contacts from before a pause (kinematic or inactive) do not count as still touching.
            if (isKinematic || lastFrame != EngineHost.FrameCount - 1)
            {
                touching.Clear();
            }

            lastFrame = EngineHost.FrameCount;
            if (isKinematic)
            {
                acceleration = Vector3.zero;
                angularAcceleration = Vector3.zero;
                return;
            }

            float deltaTime = Time.deltaTime;
            velocity += (acceleration + Gravity) * deltaTime;
            Vector3 spin = angularVelocity + angularAcceleration * deltaTime;
            angularVelocity = spin.magnitude > maxAngularVelocity ? spin.normalized * maxAngularVelocity : spin;
            acceleration = Vector3.zero;
            angularAcceleration = Vector3.zero;

            Vector3 start = transform.position;
            transform.position = start + velocity * deltaTime;
            float angle = angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg;
            if (angle > 0)
            {
                transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
            }

            DetectContacts(start);
        }

        /// <summary>
        /// A contact is an overlap of this object's box with another box, or the path of the body's centre this
        /// frame crossing one. Each contact start sends one OnCollisionEnter.
        /// </summary>
        private void DetectContacts(Vector3 start)
        {
            BoxCollider own = gameObject.GetComponent<BoxCollider>();
            Bounds ownBounds = own != null ? own.bounds : new Bounds(transform.position, Vector3.zero);
            Vector3 path = transform.position - start;
            HashSet<Collider> now = new HashSet<Collider>();
            foreach (BoxCollider other in EngineHost.FindAll<BoxCollider>())
            {
                if (!other.enabled || IsOwn(other.transform))
                {
                    continue;
                }

                if (ownBounds.Intersects(other.bounds) || (path.sqrMagnitude > 0 && other.Raycast(start, path.normalized, path.magnitude, out RaycastHit hit)))
                {
                    now.Add(other);
                }
            }

            HashSet<Collider> before = touching;
            touching = now;
            foreach (Collider other in now)
            {
                if (!before.Contains(other))
                {
                    gameObject.SendMessage("OnCollisionEnter", new Collision(other));
                }
            }
        }

        private bool IsOwn(Transform other)
        {
            for (; other != null; other = other.parent)
            {
                if (other == transform)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
