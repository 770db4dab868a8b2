/*
 * Tracks a tower's health, lowering it through ApplyDamage, which is called directly or by any
 * collider or trigger that carries a Damage component, and raising it through Heal. Each hit
 * resizes the health bar, can flash and spawn a floating number, and at zero runs Die once, which
 * explodes, destroys the tower and triggers game over.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerHitPoint : MonoBehaviour
{
    [Header("Health")]
    public float MaxHealth = 100f;
    public float CurrentHealth;

    [Header("UI")]
    [Tooltip("World space health bar image (fill image, optional)")]
    public Image HealthBarImage;

    [Tooltip("Damage popup prefab (optional)")]
    public GameObject DamagePopupPrefab;
    public Color PopupColor = Color.red;
    public float PopupLifetime = 0.5f;

    [Header("Flash On Damage")]
    public FlashOnDamage FlashOnDamage;

    [Header("Death")]
    [Tooltip("Explosion VFX spawned when the tower is destroyed (optional)")]
    public GameObject ExplosionVFXPrefab;

    /// <summary>
    /// Set by Die; from then on ApplyDamage and Heal return at once, so the tower cannot die twice
    /// or recover.
    /// </summary>
    private bool _isDead;

    private void Awake()
    {
        CurrentHealth = MaxHealth;
    }

    public void ApplyDamage(float amount)
    {
        if (_isDead) return;

        // Clamped so health never drops below 0; for example, 30 health taking 50 becomes 0, and
        // Die runs below.
        CurrentHealth = Mathf.Max(0, CurrentHealth - amount);
        UpdateHealthBar();

        if (FlashOnDamage != null)
            FlashOnDamage.StartDamageFlash();

        if (DamagePopupPrefab)
            SpawnPopup(amount);

        if (CurrentHealth <= 0)
            Die();
    }

    /// <summary>Heals the tower by <paramref name="amount"/>, capped at MaxHealth. Returns HP actually restored.</summary>
    public float Heal(float amount)
    {
        if (_isDead) return 0f;
        float before = CurrentHealth;
        // Example: 90 of 100 healed by 25 becomes 100, and the method returns 10.
        CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + amount);
        float actual = CurrentHealth - before;
        if (actual > 0f) UpdateHealthBar();
        return actual;
    }

    public float HealthPercent => CurrentHealth / MaxHealth;
    public bool IsFullHealth => CurrentHealth >= MaxHealth;

    void UpdateHealthBar()
    {
        if (HealthBarImage != null)
            HealthBarImage.rectTransform.localScale = new Vector3(HealthPercent, 1f, 1f);
    }

    /// <summary>
    /// Plays the same hit feedback as ApplyDamage but leaves CurrentHealth unchanged and never
    /// calls Die.
    /// </summary>
    public void applyDeduction(float amount)
    {
        if (FlashOnDamage != null)
            FlashOnDamage.StartDamageFlash();

        if (DamagePopupPrefab)
            SpawnPopup(amount);

        UpdateHealthBar();
    }

    void SpawnPopup(float amount)
    {
        // Offsets the popup up to 0.4 units from the tower's centre, so numbers from quick hits
        // land apart.
        Vector3 spawnPos = transform.position + Random.insideUnitSphere * 0.4f;
        GameObject popup = Instantiate(DamagePopupPrefab, spawnPos, transform.rotation);
        Destroy(popup, PopupLifetime);

        TextMesh textMesh = popup.GetComponentInChildren<TextMesh>();
        if (textMesh != null)
        {
            // Rounded to a whole number, so 12.7 damage shows as 13.
            textMesh.text = Mathf.RoundToInt(amount).ToString();
            textMesh.color = PopupColor;
        }
    }

    void Die()
    {
        if (_isDead) return;
        _isDead = true;

        if (ExplosionVFXPrefab)
        {
            GameObject vfx = Instantiate(ExplosionVFXPrefab, transform.position, Quaternion.identity);
            ParticleSystem ps = vfx.GetComponent<ParticleSystem>();
            // Keeps the effect for one full cycle plus the longest particle lifetime, e.g. 2 + 1.5
            // = 3.5 s, or 3 s when there is no ParticleSystem.
            Destroy(vfx, ps != null ? ps.main.duration + ps.main.startLifetime.constantMax : 3f);
        }

        // Destruction takes effect at the end of the frame, so the game-over call below still
        // runs.
        Destroy(gameObject);
        GameUISystem.TriggerGameOver();
    }

    private void OnCollisionEnter(Collision other)
    {
        Damage damage = other.transform.GetComponent<Damage>();
        if (damage != null)
            ApplyDamage(damage.DamagePower);
    }

    private void OnTriggerEnter(Collider other)
    {
        Damage damage = other.transform.GetComponent<Damage>();
        if (damage != null)
            ApplyDamage(damage.DamagePower);
    }
}
