// Stand-in for EpicToonFX.ETFXFireProjectile (asset-store VFX demo script): FireProjectile spawns the projectile prefab
// at the index, moving at the speed along its forward, with a copy of the given damage component on its root.
using System;
using System.Reflection;
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXFireProjectile : MonoBehaviour
    {
        public GameObject[] projectiles;
        public int currentProjectile = 0;

        // damage is the game's Damage component (stubs cannot name the game's type): its fields are copied by reflection.
        public GameObject FireProjectile(int index, Vector3 position, Quaternion rotation, float speed, Component damage)
        {
            if (projectiles == null || index < 0 || index >= projectiles.Length || projectiles[index] == null) return null;
            currentProjectile = index;
            GameObject shot = Instantiate(projectiles[index], position, rotation);
            shot.SetActive(true);
            if (damage != null) CopyInto(damage, shot);
            var mover = shot.GetComponent<ETFXProjectileMover>();
            if (mover == null) mover = shot.AddComponent<ETFXProjectileMover>();
            mover.speed = speed;
            return shot;
        }

        static void CopyInto(Component source, GameObject root)
        {
            Type type = source.GetType();
            Component copy = root.GetComponent(type);
            if (copy == null) copy = root.AddComponent(type);
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(source));
        }
    }

    // Moves the fired projectile along its forward each frame.
    internal sealed class ETFXProjectileMover : MonoBehaviour
    {
        [SerializeField] internal float speed;

        void Update() => transform.position += transform.forward * (speed * Time.deltaTime);
    }
}
