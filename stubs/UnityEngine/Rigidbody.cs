// Stand-in for UnityEngine.Rigidbody (Unity engine): velocity moves the transform each physics step with plain gravity;
// bodies stop falling at y = 0 (the ground plane); no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;

        Vector3 m_Velocity;
        Vector3? m_MoveTo;

        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();
        public Rigidbody() { s_All.Add(this); }

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(1e-7f, value); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            // Velocity changes at once, and Force and Acceleration are scaled by Time.deltaTime at
            // the call; Unity applies forces at the next physics step over fixedDeltaTime, so a
            // call from Update here adds a frame-length change instead.
            float dt = Time.deltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_Velocity += force * (dt / m_Mass); break;
                case ForceMode.Acceleration: m_Velocity += force * dt; break;
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                default: m_Velocity += force; break;
            }
        }

        public void MovePosition(Vector3 position) => m_MoveTo = position;

        internal void Simulate(float dt)
        {
            var t = transform;
            if (m_MoveTo.HasValue) { t.position = m_MoveTo.Value; m_MoveTo = null; }
            if (m_IsKinematic || dt <= 0f) return;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0;
            if (m_Velocity == Vector3.zero) return;
            t.position += m_Velocity * dt;
            if (m_UseGravity && m_Velocity.y <= 0f)
            {
                float bottom = float.PositiveInfinity;
                foreach (var c in GetComponentsInChildren<Collider>())
                    if (c.IsLive && !c.isTrigger && c.attachedRigidbody == this) bottom = Mathf.Min(bottom, c.bounds.min.y);
                if (float.IsPositiveInfinity(bottom)) bottom = t.position.y;
                if (bottom < 0f) { t.position += new Vector3(0f, -bottom, 0f); m_Velocity.y = 0f; }
            }
        }
    }
}
