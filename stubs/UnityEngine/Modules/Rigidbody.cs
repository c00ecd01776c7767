// Stand-in for the Unity engine: Rigidbody (per-frame integration of forces, gravity and spin) and ForceMode.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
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
        public bool useGravity { get; set; } = true;

        [field: SerializeField]
        public bool isKinematic { get; set; }

        [field: SerializeField]
        public float mass { get; set; } = 1;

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
        /// Force and Acceleration act over the next frame, Impulse and VelocityChange at once; the mass divides Force
        /// and Impulse.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Vector3 change = IsMassScaled(mode) ? force / mass : force;
            if (IsContinuous(mode))
            {
                acceleration += change;
            }
            else
            {
                velocity += change;
            }
        }

        /// <summary>
        /// Torque about the body's own axes, applied like AddForce; the inertia is taken as the mass.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 change = transform.rotation * (IsMassScaled(mode) ? torque / mass : torque);
            if (IsContinuous(mode))
            {
                angularAcceleration += change;
            }
            else
            {
                angularVelocity += change;
            }
        }

        private static bool IsMassScaled(ForceMode mode) => mode == ForceMode.Force || mode == ForceMode.Impulse;
        private static bool IsContinuous(ForceMode mode) => mode == ForceMode.Force || mode == ForceMode.Acceleration;

        /// <summary>
        /// Pushes away from explosionPosition, falling off linearly to nothing at explosionRadius (a radius of 0
        /// reaches everywhere). The direction is taken from upwardsModifier below the explosion, which adds lift.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, explosionPosition);
            if (explosionRadius > 0 && distance > explosionRadius)
            {
                return;
            }

            float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            Vector3 direction = (position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * (explosionForce * falloff), mode);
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
            velocity += (acceleration + (useGravity ? Gravity : Vector3.zero)) * deltaTime;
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
