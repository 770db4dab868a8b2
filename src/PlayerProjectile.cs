using UnityEngine;

namespace GENX.Controls
{
    /// <summary>
    /// A shot fired by PlayerController. It flies straight at its launch velocity and is removed
    /// on its first hit with a solid collider or a hit-point holder outside its shooter (it passes
    /// through trigger zones such as crate or tower ranges), or when its lifetime runs out. The hit
    /// itself is dealt by the Damage component on the same root: HitPoint, TowerHitPoint and
    /// PlayerHitPoint read it from the collider that touches them.
    /// </summary>
    public class PlayerProjectile : MonoBehaviour
    {
        public Vector3 Velocity;
        public float Lifetime = 3f;
        [Tooltip("The shooter; its own colliders never stop the shot.")]
        public Transform Owner;

        private float _age;

        public void Launch(Vector3 velocity, Transform owner, float lifetime)
        {
            Velocity = velocity;
            Owner    = owner;
            Lifetime = lifetime;
            _age     = 0f;
        }

        void Update()
        {
            transform.position += Velocity * Time.deltaTime;
            _age += Time.deltaTime;
            if (_age >= Lifetime) Destroy(gameObject);
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.isTrigger || other.GetComponent<HitPoint>() != null || other.GetComponent<TowerHitPoint>() != null)
                Hit(other.transform);
        }

        void OnCollisionEnter(Collision other) { Hit(other.transform); }

        private void Hit(Transform other)
        {
            if (Owner != null && other.IsChildOf(Owner)) return;
            // Destroy waits for the end of the frame, so the target still reads this shot's Damage.
            Destroy(gameObject);
        }
    }
}
