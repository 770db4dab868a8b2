using UnityEngine;

/// <summary>
/// Marks an object (a projectile, a hazard) as dealing damage on contact. Hit-point components
/// (HitPoint, TowerHitPoint, PlayerHitPoint) read DamagePower from whatever touches them.
/// </summary>
public class Damage : MonoBehaviour
{
    public float DamagePower = 10f;
}
