using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player health bar. Listens for Damage collisions / triggers, drains health, fires a popup
/// at the player's position, and triggers game over when health reaches zero.
///
/// HOW TO SET UP:
///   1. Player root must have a Collider (trigger or solid) so that OnTriggerEnter /
///      OnCollisionEnter fire against objects carrying a Damage component.
///   2. Add this script to the player root.
///   3. Drag your health bar Image into HealthBarImage:
///        Image Type = Filled  /  Fill Method = Radial 360
///   4. (Optional) Drag a popup prefab — e.g. the DamagePopup prefab used on enemies.
/// </summary>
public class PlayerHitPoint : MonoBehaviour
{
    public static PlayerHitPoint Instance
    {
        get;
        private set;
    }

    [Header("Health")]
    public float MaxHealth = 100f;
    public float CurrentHealth;

    [Tooltip("Color when health is full (100%).")]
    public Color FullColor = Color.green;
    [Tooltip("Color when health is empty (0%).")]
    public Color EmptyColor = Color.red;

    [Header("UI")]
    [Tooltip("Radial fill Image (Image Type = Filled, Fill Method = Radial 360). fillAmount drives health; color lerps from FullColor to EmptyColor.")]
    public Image HealthBarImage;
    [Tooltip("Damage popup prefab (optional).")]
    public GameObject DamagePopupPrefab;

    public Color PopupColor = Color.red;
    public float PopupLifetime = 0.5f;

    private void Awake()
    {
        // Singleton: scene-specific by design — one health bar per scene.
        // If a stale instance exists from a previous scene load, destroy it
        // and take over.
        if (Instance != null && Instance != this)
        {
            // Destroys the newer object's whole GameObject, not only this component; the existing
            // Instance stays in place.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Health starts full only here, once per object.
        CurrentHealth = MaxHealth;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// MaxHealth must be above zero. For example, 25 of 100 gives 0.25, which drives both the fill
    /// and the color blend.
    /// </summary>
    public float HealthPercent => CurrentHealth / MaxHealth;

    public void ApplyDamage(float amount)
    {
        if (_isDead)
        {
            return;
        }

        // Clamped at zero, so 30 health taking 50 damage ends at 0, not -20.
        CurrentHealth = Mathf.Max(0f, CurrentHealth - amount);

        UpdateHealthBar();

        // Flash on the body to telegraph the hit.
        if (FlashOnDamage != null)
        {
            FlashOnDamage.StartDamageFlash();
        }

        // Floating damage number so the player gets clear feedback.
        if (DamagePopupPrefab != null)
        {
            // The popup shows the requested amount, not the amount actually removed after
            // clamping.
            SpawnPopup(amount, PopupColor);
        }

        // If this hit dropped us to zero, trigger game over.
        if (CurrentHealth <= 0f)
        {
            Die();
        }
    }

    [Header("Flash On Damage")]
    public FlashOnDamage FlashOnDamage;

    [Header("Death")]
    [Tooltip("Seconds to wait after the player dies before showing the game-over screen. Overrides GameOverManager.Delay so death effects have time to play.")]
    public float GameOverDelay = 2f;
    [Tooltip("Explosion / death VFX spawned when the player dies (optional).")]
    public GameObject DeathVFXPrefab;
    [Tooltip("Animator on the player. The bool parameter 'dead' will be set to true on death (optional).")]
    public Animator PlayerAnimator;
    /// <summary>
    /// Once true, ApplyDamage and Heal do nothing, and nothing in this class sets it back to false.
    /// </summary>
    public bool _isDead;

    /// <summary>
    /// Heals the player by <paramref name="amount"/>, capped at MaxHealth.
    /// Returns the actual amount healed (e.g. 200 received with only 100 missing → returns 100).
    /// </summary>
    public float Heal(float amount)
    {
        if (_isDead)
        {
            return 0f;
        }

        float before = CurrentHealth;
        CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + amount);
        float actualHealed = CurrentHealth - before;

        // Heal flash to confirm the pickup was applied.
        if (FlashOnDamage != null)
        {
            FlashOnDamage.StartHealFlash();
        }

        // The flash above still plays at full health; the bar is only redrawn when health actually
        // rose.
        if (actualHealed > 0f)
        {
            UpdateHealthBar();
        }

        return actualHealed;
    }

    /// <summary>
    /// The popup shows the requested amount even when the player is dead or already at full health.
    /// </summary>
    public void callHeal(float amt)
    {
        Heal(amt);
        if (DamagePopupPrefab != null)
        {
            SpawnPopup(amt, Color.blue);
        }
    }

    public bool IsFullHealth => CurrentHealth >= MaxHealth;

    /// <summary>
    /// Leaves CurrentHealth untouched and ignores _isDead. It only plays feedback and redraws the
    /// bar from the current health.
    /// </summary>
    public void ApplyDeduction(float amount)
    {
        // Flash the body so the hit feels responsive.
        if (FlashOnDamage != null)
        {
            FlashOnDamage.StartDamageFlash();
        }

        // Floating damage number so the player gets clear feedback.
        if (DamagePopupPrefab != null)
        {
            SpawnPopup(amount, PopupColor);
        }
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        if (HealthBarImage == null)
        {
            return;
        }

        HealthBarImage.fillAmount = HealthPercent;

        // Blend from EmptyColor (red) at 0% → FullColor (green) at 100%.
        HealthBarImage.color = Color.Lerp(EmptyColor, FullColor, HealthPercent);
    }

    private void SpawnPopup(float amount, Color c)
    {
        GameObject popup = Instantiate(
            DamagePopupPrefab,
            transform.position + Random.insideUnitSphere * 0.4f,
            transform.rotation);

        Destroy(popup, PopupLifetime);

        TextMesh label = popup.GetComponentInChildren<TextMesh>();

        if (label != null)
        {
            // The label is rounded to a whole number, so 12.6 shows as 13.
            label.text = Mathf.RoundToInt(amount).ToString();
            label.color = c;
        }
    }

    private void Die()
    {
        if (_isDead)
        {
            return;
        }

        // Set before any effects, so a repeated call returns early instead of replaying them.
        _isDead = true;

        // Spawn the explosion / death effect and clean it up after it has played out.
        if (DeathVFXPrefab != null)
        {
            GameObject fx = Instantiate(DeathVFXPrefab, transform.position, Quaternion.identity);

            ParticleSystem ps = fx.GetComponent<ParticleSystem>();

            // Lifetime is the emission duration plus the longest particle life, e.g. 1 + 2 = 3 s.
            // Without a ParticleSystem on the root, it lasts a flat 3 s.
            Destroy(fx,
                ps != null
                    ? ps.main.duration + ps.main.startLifetime.constantMax
                    : 3f);
        }

        // Play the death animation if an Animator is wired up.
        if (PlayerAnimator != null)
        {
            PlayerAnimator.SetBool("dead", true);
        }

        if (GameOverManager.Instance != null)
        {
            // Hold off on the game-over screen until the death effect is visible.
            GameOverManager.Instance.Delay = GameOverDelay;
            // Delay is assigned before this call. The return keeps the fallback path below from
            // also firing.
            GameOverManager.Instance.TriggerGameOver("The player has fallen. Game Over.");

            return;
        }

        // Fallback if GameOverManager isn't in the scene for some reason.
        GameUISystem.TriggerGameOver();
    }

    private void OnCollisionEnter(Collision other)
    {
        // Looks only on the hit object itself. Each new contact applies the full DamagePower once.
        Damage incoming = other.transform.GetComponent<Damage>();

        if (incoming != null)
        {
            ApplyDamage(incoming.DamagePower);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Damage incoming = other.transform.GetComponent<Damage>();

        if (incoming != null)
        {
            ApplyDamage(incoming.DamagePower);
        }
    }
}
