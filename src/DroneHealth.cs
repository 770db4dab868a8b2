using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Health component for drone enemies that can be damaged by player weapons.
/// Handles death animations, health bar display, and visual feedback.
/// The drone's main role is defending the tower from physical contact damage.
/// </summary>
public class DroneHealth : MonoBehaviour
{
    [Header("Health Settings")]
    [SerializeField] private float maxHealth = 100f;
    /// <summary>
    /// Overwritten with maxHealth in Awake, so at runtime the inspector value is only a readout.
    /// </summary>
    [SerializeField] private float currentHealth;
    [SerializeField] private float damageMultiplier = 1f;
    [SerializeField] private Color damageFlashColor = Color.red;
    [SerializeField] private float flashDuration = 0.1f;
    
    [Header("Defense")]
    [SerializeField] private float armor = 0f;
    
    [Header("Health Bar (Optional)")]
    [SerializeField] private bool showHealthBar = true;
    [SerializeField] private Vector3 healthBarOffset = new Vector3(0, 2f, 0);
    [SerializeField] private Color healthyColor = Color.green;
    [SerializeField] private Color damagedColor = Color.yellow;
    [SerializeField] private Color criticalColor = Color.red;
    
    [Header("Visual Feedback")]
    [SerializeField] private GameObject deathEffect;
    [SerializeField] private GameObject damageEffect;
    [SerializeField] private MeshRenderer droneRenderer;
    
    [Header("Death Settings")]
    [SerializeField] private float deathDelay = 0.5f;
    
    [Header("Events")]
    public UnityEvent OnDamageTaken;
    public UnityEvent OnDeath;
    
    private Material[] originalMaterials;
    private bool isDead = false;
    private float flashTimer = 0f;
    private bool isFlashing = false;
    private Canvas healthBarCanvas;
    private Image healthBarFill;
    private Image healthBarBackground;
    private Camera mainCamera;
    
    // Reference to HitPoint script that receives bullet collisions
    private HitPoint hitPoint;
    
    void Awake()
    {
        currentHealth = maxHealth;
        // HitPoint forwards bullet hits to HandleDamage, so one is added if the prefab lacks it.
        hitPoint = gameObject.GetComponent<HitPoint>();
        if (hitPoint == null)
        {
            hitPoint = gameObject.AddComponent<HitPoint>();
        }
        
        // Store original materials
        if (droneRenderer != null)
        {
            // Kept so the flash can be undone. Renderer.materials returns the renderer's own
            // instances.
            originalMaterials = droneRenderer.materials;
        }
        
        // Create health bar if enabled
        if (showHealthBar)
        {
            CreateHealthBar();
        }
        
        mainCamera = Camera.main;
    }
    
    void Update()
    {
        // Handle flash effect
        if (isFlashing)
        {
            flashTimer -= Time.deltaTime;
            if (flashTimer <= 0)
            {
                ResetMaterials();
                isFlashing = false;
            }
        }
        
        // Update health bar position and rotation
        if (showHealthBar && healthBarCanvas != null)
        {
            UpdateHealthBarPosition();
            UpdateHealthBarVisual();
        }
    }
    
    /// <summary>
    /// Internal method called by HitPoint when drone is hit by a bullet
    /// This keeps damage handling encapsulated within the health system
    /// </summary>
    internal void HandleDamage(float incomingDamage)
    {
        // Hits on a dead drone are ignored. Armor is subtracted before the multiplier, and damage
        // never goes negative: 30 incoming, armor 10 and multiplier 1.5 give (30 − 10) × 1.5 = 30.
        if (isDead) return;
        
        // Calculate damage (reduced by armor)
        float finalDamage = Mathf.Max(incomingDamage - armor, 0) * damageMultiplier;
        
        // Apply damage
        currentHealth -= finalDamage;
        // Clamped at zero so the bar fill and percentage never drop below 0.
        currentHealth = Mathf.Max(currentHealth, 0);

        // Fires even when armor absorbed the whole hit, as do the effect and flash below.
        OnDamageTaken?.Invoke();
        
        // Play damage effect
        PlayDamageEffect();
        
        // Flash damage color
        FlashDamageColor();
        
        // Check for death
        if (currentHealth <= 0)
        {
            Die();
        }
    }
    
    /// <summary>
    /// Play damage visual effect
    /// </summary>
    private void PlayDamageEffect()
    {
        if (damageEffect != null)
        {
            Instantiate(damageEffect, transform.position, Quaternion.identity);
        }
    }
    
    /// <summary>
    /// Flash the drone's material to show damage
    /// </summary>
    private void FlashDamageColor()
    {
        if (droneRenderer == null || originalMaterials == null) return;
        
        Material[] flashMaterials = new Material[originalMaterials.Length];
        for (int i = 0; i < originalMaterials.Length; i++)
        {
            // The copies are edited so the stored originals keep their colours for the reset.
            flashMaterials[i] = new Material(originalMaterials[i]);
            flashMaterials[i].color = damageFlashColor;
            
            // If the material has emission, make it glow
            if (flashMaterials[i].HasProperty("_EmissionColor"))
            {
                flashMaterials[i].EnableKeyword("_EMISSION");
                flashMaterials[i].SetColor("_EmissionColor", damageFlashColor * 2f);
            }
        }
        
        // A hit during a flash replaces the copies of the previous hit, so those are freed first.
        if (isFlashing) foreach (var m in droneRenderer.sharedMaterials) Destroy(m);
        droneRenderer.materials = flashMaterials;
        // A hit during a flash restarts the timer, which lengthens the current flash instead of
        // queueing another.
        flashTimer = flashDuration;
        isFlashing = true;
    }
    
    /// <summary>
    /// Reset materials to original after flash
    /// </summary>
    private void ResetMaterials()
    {
        if (droneRenderer != null && originalMaterials != null)
        {
            // The flash copies are freed as the originals come back.
            foreach (var m in droneRenderer.sharedMaterials) Destroy(m);
            droneRenderer.materials = originalMaterials;
        }
    }
    
    /// <summary>
    /// Handle drone death
    /// </summary>
    private void Die()
    {
        // Second guard so a direct call after death does not repeat the effects or events.
        if (isDead) return;
        
        isDead = true;
        // Invoked while the object, its colliders and its behaviour are still active.
        OnDeath?.Invoke();
        
        // Play death effect
        if (deathEffect != null)
        {
            Instantiate(deathEffect, transform.position, Quaternion.identity);
        }
        
        // Disable the drone's behaviour so its Update stops running
        DroneEnemy droneEnemy = GetComponent<DroneEnemy>();
        if (droneEnemy != null)
        {
            droneEnemy.enabled = false;
        }
        
        // Disable colliders so drone stops damaging tower
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (var col in colliders)
        {
            col.enabled = false;
        }
        
        // Destroy drone object after delay
        Destroy(gameObject, deathDelay);
    }
    
    #region Health Bar
    
    /// <summary>
    /// Create a health bar UI canvas above the drone
    /// </summary>
    private void CreateHealthBar()
    {
        // Create canvas as child of drone
        GameObject canvasObj = new GameObject("HealthBarCanvas");
        // Parented so it is destroyed with the drone. Its position is set again every frame in
        // UpdateHealthBarPosition.
        canvasObj.transform.SetParent(transform);
        canvasObj.transform.localPosition = Vector3.zero;
        
        healthBarCanvas = canvasObj.AddComponent<Canvas>();
        healthBarCanvas.renderMode = RenderMode.WorldSpace;
        
        // Add canvas scaler
        CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
        scaler.dynamicPixelsPerUnit = 10;
        
        // Set canvas size
        RectTransform rectTransform = canvasObj.GetComponent<RectTransform>();
        // World-space canvas, so the size is in world units: 2 wide and 0.3 tall.
        rectTransform.sizeDelta = new Vector2(2f, 0.3f);
        
        // Create background (dark)
        GameObject bgObj = new GameObject("Background");
        bgObj.transform.SetParent(canvasObj.transform);
        healthBarBackground = bgObj.AddComponent<Image>();
        healthBarBackground.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
        
        RectTransform bgRect = bgObj.GetComponent<RectTransform>();
        bgRect.anchorMin = Vector2.zero;
        bgRect.anchorMax = Vector2.one;
        bgRect.offsetMin = Vector2.zero;
        bgRect.offsetMax = Vector2.zero;
        
        // Create fill (health amount)
        GameObject fillObj = new GameObject("Fill");
        fillObj.transform.SetParent(canvasObj.transform);
        healthBarFill = fillObj.AddComponent<Image>();
        healthBarFill.color = healthyColor;
        // A filled image lets fillAmount (0..1) shorten the bar from one side without resizing it.
        healthBarFill.type = Image.Type.Filled;
        healthBarFill.fillMethod = Image.FillMethod.Horizontal;
        // Filled mode needs a sprite; without one the image draws whole whatever its fillAmount.
        healthBarFill.sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, Texture2D.whiteTexture.width, Texture2D.whiteTexture.height), new Vector2(0.5f, 0.5f));
        
        RectTransform fillRect = fillObj.GetComponent<RectTransform>();
        fillRect.anchorMin = Vector2.zero;
        fillRect.anchorMax = Vector2.one;
        // Insets in world units, like the 2 by 0.3 canvas.
        fillRect.offsetMin = new Vector2(0.02f, 0.02f);
        fillRect.offsetMax = new Vector2(-0.02f, -0.02f);
    }
    
    /// <summary>
    /// Update health bar position to face camera
    /// </summary>
    private void UpdateHealthBarPosition()
    {
        // The offset is in world space, so the bar stays above the drone however the drone
        // rotates.
        if (healthBarCanvas == null) return;
        
        // Position above drone
        healthBarCanvas.transform.position = transform.position + healthBarOffset;
        
        // Face the camera
        if (mainCamera != null)
        {
            // The canvas forward points away from the camera, which turns its visible front toward
            // the viewer.
            healthBarCanvas.transform.rotation = Quaternion.LookRotation(
                healthBarCanvas.transform.position - mainCamera.transform.position
            );
        }
    }
    
    /// <summary>
    /// Update health bar visual based on current health
    /// </summary>
    private void UpdateHealthBarVisual()
    {
        if (healthBarFill == null) return;
        
        // Example: 45 of 100 gives 0.45, shown in the damaged colour. At 0.3 or below it turns
        // critical.
        float healthPercent = currentHealth / maxHealth;
        healthBarFill.fillAmount = healthPercent;
        
        // Change color based on health percentage
        if (healthPercent <= 0.3f)
        {
            healthBarFill.color = criticalColor;
        }
        else if (healthPercent <= 0.6f)
        {
            healthBarFill.color = damagedColor;
        }
        else
        {
            healthBarFill.color = healthyColor;
        }
    }
    
    #endregion
    
    #region Public Methods
    
    /// <summary>
    /// Heal the drone by a specific amount
    /// </summary>
    public void Heal(float amount)
    {
        if (isDead) return;
        
        // Capped at maxHealth, and a dead drone cannot be healed.
        currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
    }
    
    /// <summary>
    /// Set max health
    /// </summary>
    public void SetMaxHealth(float newMaxHealth)
    {
        // Current health is lowered to fit a smaller max but not raised for a larger one.
        maxHealth = newMaxHealth;
        currentHealth = Mathf.Min(currentHealth, maxHealth);
    }
    
    /// <summary>
    /// Set armor/damage reduction
    /// </summary>
    public void SetArmor(float newArmor)
    {
        // Negative armor is clamped to 0 so armor can never add damage.
        armor = Mathf.Max(newArmor, 0);
    }
    
    /// <summary>
    /// Get current health percentage (0-1)
    /// </summary>
    public float GetHealthPercentage()
    {
        return currentHealth / maxHealth;
    }
    
    /// <summary>
    /// Check if drone is dead
    /// </summary>
    public bool IsDead()
    {
        return isDead;
    }
    
    /// <summary>
    /// Get current health value
    /// </summary>
    public float GetCurrentHealth()
    {
        return currentHealth;
    }
    
    /// <summary>
    /// Get max health value
    /// </summary>
    public float GetMaxHealth()
    {
        return maxHealth;
    }
    
    #endregion
    
    void OnDrawGizmosSelected()
    {
        // Visualize health percentage
        float healthPercent = maxHealth > 0 ? currentHealth / maxHealth : 1f;
        // Gizmo only. A zero maxHealth shows as full green instead of dividing by zero.
        Gizmos.color = Color.Lerp(Color.red, Color.green, healthPercent);
        Gizmos.DrawWireSphere(transform.position, 0.5f);
    }
}
