using UnityEngine;

/// <summary>
/// Generic hit points for enemies and breakable objects. It takes Damage from whatever collides
/// with or enters it, or from direct ApplyDamage calls:
/// - on a drone (DroneHealth is present, which adds this at run time) every hit is handed to
///   DroneHealth.HandleDamage, which owns the drone's health, armor and death;
/// - on anything else (the Trojan, a tower shield) it counts its own health down and deactivates
///   the object at zero. Turning the object on again (the next wave, the next shield) refills it.
/// </summary>
public class HitPoint : MonoBehaviour
{
    public float MaxHealth = 100f;
    public float CurrentHealth;

    [Tooltip("Optional flash played on each hit.")]
    public FlashOnDamage FlashOnDamage;

    private void OnEnable()
    {
        ResetHealth();
    }

    public void ResetHealth()
    {
        CurrentHealth = MaxHealth;
    }

    public void ApplyDamage(float amount)
    {
        DroneHealth drone = GetComponent<DroneHealth>();
        if (drone != null)
        {
            drone.HandleDamage(amount);
            return;
        }

        // Already down: a deactivated object can still be called directly, and must not die twice.
        if (CurrentHealth <= 0f) return;

        CurrentHealth = Mathf.Max(0f, CurrentHealth - amount);
        if (FlashOnDamage != null)
            FlashOnDamage.StartDamageFlash();

        if (CurrentHealth <= 0f)
            gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision other)
    {
        TakeHitFrom(other.transform);
    }

    private void OnTriggerEnter(Collider other)
    {
        TakeHitFrom(other.transform);
    }

    private void TakeHitFrom(Transform other)
    {
        Damage damage = other.GetComponent<Damage>();
        // Its own parts (a drone's damage holder) never hurt it.
        if (damage != null && !other.IsChildOf(transform))
            ApplyDamage(damage.DamagePower);
    }
}
