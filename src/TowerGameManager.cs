/*
 * Runs a three-tower minigame. Placing an asset on a tower unlocks one ability and makes its
 * active window longer or shorter, and the player fires Shield, Cloak or Availability from UI
 * buttons. Placement events from each AssetUsagePoint reach a per-tower handler. The handler
 * adjusts a stored duration, damages the tower's hit point on a wrong asset and shows a timed
 * notification. Firing an ability starts a coroutine that shows its scene objects for that
 * duration, then starts a separate cooldown coroutine, while Update clamps cooldowns and redraws
 * buttons and status text every frame. ResetState runs on Start and on each scene load that finds
 * towers. It stops every coroutine, restores base values and re-hooks the tower listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Assign all scene references in the Inspector.
///
/// Each ability has an activation duration and a cooldown.
/// The active timer and cooldown timer are completely independent:
/// one can be running while the other is idle.
/// Layering incorrect assets reduces ability duration
/// without making the game unplayable (durations have a configurable floor).
/// The Availability ability cuts the remaining cooldown of both other abilities.
///
/// TowerHitPoint references are looked up from AssetUsagePoint at runtime so no
/// direct scene wiring is required for player damage feedback.
/// </summary>
public class TowerGameManager : MonoBehaviour
{
    // -------------------------------------------------------------------------
    [Header("Tower Usage Points")]
    public AssetUsagePoint IntegrityTowerPoint;
    public AssetUsagePoint ConfidentialityTowerPoint;
    public AssetUsagePoint AvailabilityTowerPoint;

    /// <summary>
    /// Filled from each tower's hitPoint by ReacquireTowerReferences on scene load. A null entry
    /// means wrong assets on that tower cost no health, because the damage call is skipped.
    /// </summary>
    [Header("Tower Usage Points")]
    public TowerHitPoint IntegrityTowerhitPoint;
    public TowerHitPoint ConfidentialityTowerhitPoint;
    public TowerHitPoint AvailabilityTowerhitPoint;

    /// <summary>
    /// On scene load these, and the cloak fields below, are replaced by the matching tower's own
    /// shield or cloak object when that tower has one. A tower without one leaves the current
    /// reference in place.
    /// </summary>
    [Header("Shield Ability – 3 Scene Objects (start inactive)")]
    [Tooltip("Shield object on the Integrity tower")]
    public GameObject ShieldOnIntegrityTower;
    [Tooltip("Shield object on the Confidentiality tower")]
    public GameObject ShieldOnConfidentialityTower;
    [Tooltip("Shield object on the Availability tower")]
    public GameObject ShieldOnAvailabilityTower;

    [Header("Cloak Ability – 3 Scene Objects (start inactive)")]
    [Tooltip("Cloak object on the Integrity tower")]
    public GameObject CloakOnIntegrityTower;
    [Tooltip("Cloak object on the Confidentiality tower")]
    public GameObject CloakOnConfidentialityTower;
    [Tooltip("Cloak object on the Availability tower")]
    public GameObject CloakOnAvailabilityTower;

    /// <summary>
    /// ReacquireTowerReferences does not refresh these, so they keep whatever the Inspector
    /// assigned.
    /// </summary>
    [Header("Availability Ability – 3 Scene Objects (start inactive)")]
    [Tooltip("Availability FX object on the Integrity tower")]
    public GameObject AvailabilityOnIntegrityTower;
    [Tooltip("Availability FX object on the Confidentiality tower")]
    public GameObject AvailabilityOnConfidentialityTower;
    [Tooltip("Availability FX object on the Availability tower")]
    public GameObject AvailabilityOnAvailabilityTower;

    /// <summary>
    /// Every label here may be left empty: UpdateStatusText skips null labels, and
    /// ShowGlobalNotification does nothing when GlobalNotification is null.
    /// </summary>
    [Header("Status Text (optional)")]
    public Text ShieldStatusText;
    public Text CloakStatusText;
    public Text AvailabilityStatusText;
    public Text GlobalNotification;

    /// <summary>
    /// UpdateAllUI recomputes these every frame, so setting one active from elsewhere lasts at most
    /// a frame. ResetState hides all three.
    /// </summary>
    [Header("Ability Buttons (shown only when that ability is ready)")]
    [Tooltip("Becomes active when the Shield ability is unlocked and off cooldown")]
    public GameObject ShieldAbilityButton;
    [Tooltip("Becomes active when the Cloak ability is unlocked and off cooldown")]
    public GameObject CloakAbilityButton;
    [Tooltip("Becomes active when the Availability ability is unlocked and off cooldown")]
    public GameObject AvailabilityAbilityButton;
    

    /// <summary>
    /// Within this class the flag is only cleared, by ResetState; nothing here reads it or sets it
    /// true.
    /// </summary>
    public bool AllTowersAvailable = false;
    // -------------------------------------------------------------------------

    [Header("Duration Settings")]
    [Tooltip("Starting duration for all three abilities (seconds)")]
    public float BaseDuration = 10f;
    /// <summary>
    /// Added with no upper cap, so repeated correct placements keep lengthening the window: 10 base
    /// plus three correct placements gives 25 seconds.
    /// </summary>
    [Tooltip("Seconds added to an ability's duration when the correct asset is placed")]
    public float DurationIncreaseOnCorrect = 5f;
    [Tooltip("Seconds removed from an ability's duration when the wrong asset is placed")]
    public float DurationDecreaseOnWrong = 3f;
    /// <summary>
    /// Passed unchanged to the tower's TowerHitPoint.ApplyDamage on each wrong placement.
    /// </summary>
    public float HealthDecreaseOnWrong = 30f;
    /// <summary>
    /// The floor is applied only when subtracting: with the defaults, a 5 second duration hit by a
    /// wrong asset becomes max(5 - 3, 3) = 3, not 2. A BaseDuration set below this value stays
    /// below it until a wrong placement clamps it up.
    /// </summary>
    [Tooltip("Ability duration never drops below this value")]
    public float MinDuration = 3f;

    /// <summary>
    /// Each cooldown starts only after the active window ends. With a 10 second window and the
    /// default 30 second Shield cooldown, Shield is unavailable for 40 seconds from the moment it
    /// fires.
    /// </summary>
    [Header("Ability Cooldowns")]
    [Tooltip("Cooldown after Shield ability expires (seconds)")]
    public float ShieldCooldown = 30f;
    [Tooltip("Cooldown after Cloak ability expires (seconds)")]
    public float CloakCooldown = 25f;
    [Tooltip("Cooldown after Availability ability expires (seconds)")]
    public float AvailabilityCooldown = 20f;

    /// <summary>
    /// Applied to the time left, not to the full cooldown: 18 seconds remaining at 0.5 drops to 9.
    /// At 1 the cooldown ends at once, and at 0 nothing changes.
    /// </summary>
    [Tooltip("Fraction of remaining cooldown removed when Availability fires (0-1)")]
    [Range(0f, 1f)]
    public float CooldownReductionFactor = 0.5f;

    /// <summary>
    /// Disabled when Cloak starts and enabled again when its window ends or on ResetState.
    /// </summary>
    [Header("Cloak Target Renderers (optional)")]
    [Tooltip("Renderers to hide while Cloak ability is active")]
    public List<Renderer> CloakTargetRenderers = new List<Renderer>();

    // -------------------------------------------------------------------------
    // State
    private bool _shieldUnlocked, _cloakUnlocked, _availabilityUnlocked;
    /// <summary>
    /// Set to BaseDuration by ResetState and afterwards changed only by AdjustDuration, so they
    /// carry across activations. Each activation reads its value once, when it starts.
    /// </summary>
    private float _shieldDuration, _cloakDuration, _availabilityDuration;

    // Ability active flags
    private bool _shieldActive, _cloakActive, _availabilityActive;

    // Cooldown countdowns (0 = ready)
    private float _shieldCooldownRemaining;
    /// <summary>
    /// Both Update and a running CooldownRoutine write these fields. The coroutine pushes its own
    /// clamped count through its setter each frame, and Update's clamp keeps a field with no
    /// coroutine at 0.
    /// </summary>
    private float _cloakCooldownRemaining;
    private float _availabilityCooldownRemaining;

    // Active-window countdowns (0 = not active)
    private float _shieldActiveRemaining;
    /// <summary>
    /// Can sit just below zero for one frame at the end of a window, before its routine sets it to
    /// exactly 0.
    /// </summary>
    private float _cloakActiveRemaining;
    private float _availabilityActiveRemaining;

    // Coroutine handles (only for the active phase)
    private Coroutine _shieldCoroutine, _cloakCoroutine, _availabilityCoroutine;
    // Separate handles for the cooldown-only sub-coroutines
    private Coroutine _shieldCooldownCoroutine, _cloakCooldownCoroutine, _availabilityCooldownCoroutine;
    /// <summary>
    /// Kept so a new notification can stop the previous routine before that routine blanks the
    /// text.
    /// </summary>
    private Coroutine _notificationCoroutine;

    /// <summary>
    /// Singleton handle, set in Awake and cleared in OnDestroy only if it still points at this
    /// instance.
    /// </summary>
    public static TowerGameManager Instance { get; private set; }

    // Events --------------------------------------------------------------
    public event System.Action<AbilityType, float> OnAbilityDurationChanged;
    /// <summary>
    /// Each activation event is raised just before its scene objects are switched on, and each
    /// deactivation event just before they are switched off, both from inside the ability
    /// coroutines.
    /// </summary>
    public event System.Action OnShieldActivated;
    public event System.Action OnShieldDeactivated;
    public event System.Action OnCloakActivated;
    public event System.Action OnCloakDeactivated;
    public event System.Action OnAvailabilityActivated;
    public event System.Action OnAvailabilityDeactivated;

    public enum AbilityType { Shield, Cloak, Availability }

    /// <summary>
    /// A second manager destroys its own GameObject and leaves Instance unchanged, so the first one
    /// to wake keeps the role.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Subscribed while enabled so each scene load can refetch the towers. The matching unsubscribe
    /// stops a disabled or destroyed manager from receiving loads.
    /// </summary>
    void OnEnable()  { SceneManager.sceneLoaded += HandleSceneLoaded; }
    void OnDisable() { SceneManager.sceneLoaded -= HandleSceneLoaded; }

    void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // State is reset only when the new scene has at least one AssetUsagePoint. Otherwise the
        // previous references, timers and unlocks are left as they were.
        if (ReacquireTowerReferences())
        {
            ResetState();
            UpdateAllUI();
        }
    }

    /// <summary>
    /// Returns false without touching any field when no AssetUsagePoint exists, inactive ones
    /// included. Otherwise each tower fills the first slot whose asset type it accepts, checked in
    /// the order Integrity, Confidentiality, Availability. So a tower that accepts both Integrity
    /// and Availability fills only the Integrity slot. If several towers match one slot, the last
    /// one found wins, and FindObjectsSortMode.None sets no order. A slot with no match keeps its
    /// old reference.
    /// </summary>
    bool ReacquireTowerReferences()
    {
        var towers = FindObjectsByType<AssetUsagePoint>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        if (towers == null || towers.Length == 0) return false;

        foreach (var t in towers)
        {
            if (t.AcceptedAssetTypes.Contains(Asset.AssetType.Intergrity))
            {
                IntegrityTowerPoint = t;
                IntegrityTowerhitPoint = t.hitPoint;
                if (t.hitPoint == null)
                    Debug.LogWarning($"[TowerGameManager] '{t.name}' has no hitPoint assigned in the Inspector. Wrong-asset damage will be skipped until it's wired up.");
                // Only non-null shield and cloak objects overwrite the current ones, so a tower
                // without them keeps the previously wired objects.
                if (t.shield != null)      ShieldOnIntegrityTower = t.shield;
                if (t.cloak != null)       CloakOnIntegrityTower  = t.cloak;
            }
            else if (t.AcceptedAssetTypes.Contains(Asset.AssetType.Confidentiality))
            {
                ConfidentialityTowerPoint = t;
                ConfidentialityTowerhitPoint = t.hitPoint;
                if (t.hitPoint == null)
                    Debug.LogWarning($"[TowerGameManager] '{t.name}' has no hitPoint assigned in the Inspector. Wrong-asset damage will be skipped until it's wired up.");
                if (t.shield != null)      ShieldOnConfidentialityTower = t.shield;
                if (t.cloak != null)       CloakOnConfidentialityTower  = t.cloak;
            }
            else if (t.AcceptedAssetTypes.Contains(Asset.AssetType.Availability))
            {
                AvailabilityTowerPoint = t;
                AvailabilityTowerhitPoint = t.hitPoint;
                if (t.hitPoint == null)
                    Debug.LogWarning($"[TowerGameManager] '{t.name}' has no hitPoint assigned in the Inspector. Wrong-asset damage will be skipped until it's wired up.");
                if (t.shield != null)      ShieldOnAvailabilityTower = t.shield;
                if (t.cloak != null)       CloakOnAvailabilityTower  = t.cloak;
            }
        }
        // True means at least one tower was seen, even if some slots found no match.
        return true;
    }

    /// <summary>
    /// Runs the same reset as a scene load. If both run, listeners are still attached once, because
    /// ResetState removes them before adding them.
    /// </summary>
    void Start()
    {
       ResetState();
        UpdateAllUI();
    }

/// <summary>
/// Hooks each present tower's OnAssetPlaced and OnAssetInTower events to that tower's handler; a
/// null tower only logs a warning. Both events lead to the same handler, so each invocation of
/// either one adjusts the duration and unlocks the ability.
/// </summary>
void RegisterListeners()
{
    Debug.Log("[TowerGameManager] RegisterListeners: checking tower references...");
    
    if (IntegrityTowerPoint != null)
    {
        IntegrityTowerPoint.OnAssetPlaced.AddListener(OnIntegrityAssetPlaced);
        Debug.Log("[TowerGameManager] Registered OnIntegrityAssetPlaced listener");
    }
    else
        Debug.LogWarning("[TowerGameManager] IntegrityTowerPoint is NULL!");
    
    if (ConfidentialityTowerPoint != null)
    {
        ConfidentialityTowerPoint.OnAssetPlaced.AddListener(OnConfidentialityAssetPlaced);
        Debug.Log("[TowerGameManager] Registered OnConfidentialityAssetPlaced listener");
    }
    else
        Debug.LogWarning("[TowerGameManager] ConfidentialityTowerPoint is NULL!");
    
    if (AvailabilityTowerPoint != null)
    {
        AvailabilityTowerPoint.OnAssetPlaced.AddListener(OnAvailabilityAssetPlaced);
        Debug.Log("[TowerGameManager] Registered OnAvailabilityAssetPlaced listener");
    }
    else
        Debug.LogWarning("[TowerGameManager] AvailabilityTowerPoint is NULL!");
    if (IntegrityTowerPoint != null)
        IntegrityTowerPoint.OnAssetInTower.AddListener(OnIntegrityAssetPlaced);
    if (ConfidentialityTowerPoint != null)
        ConfidentialityTowerPoint.OnAssetInTower.AddListener(OnConfidentialityAssetPlaced);
    if (AvailabilityTowerPoint != null)
        AvailabilityTowerPoint.OnAssetInTower.AddListener(OnAvailabilityAssetPlaced);
}

/// <summary>
/// Removes exactly the handlers RegisterListeners adds, for whichever tower references are current
/// at the time of the call.
/// </summary>
void UnregisterListeners()
{
    if (IntegrityTowerPoint != null)
        IntegrityTowerPoint.OnAssetPlaced.RemoveListener(OnIntegrityAssetPlaced);
    if (ConfidentialityTowerPoint != null)
        ConfidentialityTowerPoint.OnAssetPlaced.RemoveListener(OnConfidentialityAssetPlaced);
    if (AvailabilityTowerPoint != null)
        AvailabilityTowerPoint.OnAssetPlaced.RemoveListener(OnAvailabilityAssetPlaced);

    if (IntegrityTowerPoint != null)
        IntegrityTowerPoint.OnAssetInTower.RemoveListener(OnIntegrityAssetPlaced);
    if (ConfidentialityTowerPoint != null)
        ConfidentialityTowerPoint.OnAssetInTower.RemoveListener(OnConfidentialityAssetPlaced);
    if (AvailabilityTowerPoint != null)
        AvailabilityTowerPoint.OnAssetInTower.RemoveListener(OnAvailabilityAssetPlaced);
}
    // ---- Public: call this to reset everything -------------------------
    public void ResetState()
    {

// Listeners come off first, so any event raised while RemoveAsset runs below does not reach the
// placement handlers. It also keeps the RegisterListeners call at the end from attaching a handler
// twice.
UnregisterListeners();

        // Remove assets and reset tower states
        if (IntegrityTowerPoint != null)           IntegrityTowerPoint.RemoveAsset();
        if (ConfidentialityTowerPoint != null)     ConfidentialityTowerPoint.RemoveAsset();
        if (AvailabilityTowerPoint != null)        AvailabilityTowerPoint.RemoveAsset();

        // Stop all coroutines
        StopAllCoroutines();
        AssetUsagePoint.ResetGlobalAssetCount();
        AllTowersAvailable = false;
        // StopAllCoroutines above ended every ability, cooldown and notification routine on this
        // component, so all handles are cleared. Text a stopped notification left on screen is not
        // blanked by it.
        _shieldCoroutine      = null;
        _cloakCoroutine       = null;
        _availabilityCoroutine = null;
        _shieldCooldownCoroutine      = null;
        _cloakCooldownCoroutine       = null;
        _availabilityCooldownCoroutine = null;
        _notificationCoroutine        = null;

        // Reset durations
        _shieldDuration      = BaseDuration;
        _cloakDuration       = BaseDuration;
        _availabilityDuration = BaseDuration;

        // Reset unlock flags
        _shieldUnlocked      = false;
        _cloakUnlocked       = false;
        _availabilityUnlocked = false;

        // Reset active flags
        _shieldActive      = false;
        _cloakActive       = false;
        _availabilityActive = false;

        // Reset cooldowns
        _shieldCooldownRemaining      = 0f;
        _cloakCooldownRemaining       = 0f;
        _availabilityCooldownRemaining = 0f;

        // Reset active windows
        _shieldActiveRemaining      = 0f;
        _cloakActiveRemaining       = 0f;
        _availabilityActiveRemaining = 0f;

        // Reset visuals
        SetShieldObjects(false);
        SetCloakObjects(false);
        SetRenderersVisible(true);
        SetAvailabilityObjects(false);

        // Reset ability buttons
        if (ShieldAbilityButton != null)      ShieldAbilityButton.SetActive(false);
        if (CloakAbilityButton != null)       CloakAbilityButton.SetActive(false);
        if (AvailabilityAbilityButton != null) AvailabilityAbilityButton.SetActive(false);

        UpdateAllUI();
        // Listeners are attached only after every field is reset, so the next placement starts
        // from BaseDuration with all abilities locked.
        RegisterListeners();
    }

    // -------------------------------------------------------------------------
    private void Update()
    {
        // Decrement cooldown timers one tick per frame
        _shieldCooldownRemaining       = Mathf.Max(0f, _shieldCooldownRemaining - Time.deltaTime);
        _cloakCooldownRemaining        = Mathf.Max(0f, _cloakCooldownRemaining - Time.deltaTime);
        _availabilityCooldownRemaining = Mathf.Max(0f, _availabilityCooldownRemaining - Time.deltaTime);

         // Buttons and status text are recomputed every frame from the flags and timers. This
         // hides a button on the frame its ability starts and shows it again on the frame its
         // cooldown reaches 0.
         UpdateAllUI();
    }
     /// <summary>
     /// Detaches from whichever towers are referenced and clears the singleton only when this
     /// object holds it, so destroying a duplicate leaves the live manager's Instance in place.
     /// </summary>
     private void OnDestroy()
    {
        UnregisterListeners();
        if (Instance == this) Instance = null;
    }
    // =========================================================================
    //  ASSET SLOT CALLBACKS – registered on the towers' AssetUsagePoint events
    // =========================================================================

    /// <summary>
    /// Called when an asset is placed in the Integrity tower's usage point.
    /// </summary>
    private void OnIntegrityAssetPlaced(Asset asset)
    {
        Debug.Log($"[TowerGameManager] OnIntegrityAssetPlaced fired with asset: {asset?.ItemName}");

        // asset must be non-null, because AssetClass is read without a check. Only an asset whose
        // class matches this tower counts as correct; any other class counts as wrong.
        bool correct = asset.AssetClass == Asset.AssetType.Intergrity;
        IntegrityTowerPoint.SetAcceptFX(correct);
        // The old value is kept so the event below reports the real change after the floor: with
        // the defaults, a wrong asset on a 4 second shield reports -1, not -3.
        float previousDuration = _shieldDuration;
        AdjustDuration(ref _shieldDuration, correct);

        // On wrong asset, damage the tower
        if (!correct && IntegrityTowerhitPoint != null)
        {
            // Damage is applied only for a wrong asset and only when the tower has a hit point.
            IntegrityTowerhitPoint.ApplyDamage(HealthDecreaseOnWrong);
        }
        // Unlock the ability if not already unlocked
        _shieldUnlocked = true;
        // The unlock above happens on every placement, right or wrong, so even a wrong first asset
        // makes Shield usable.
        Debug.Log($"[TowerGameManager] Shield unlocked! _shieldUnlocked = {_shieldUnlocked}");

        // Listeners receive the signed change in seconds, for example +5 on a correct placement
        // with the defaults.
        OnAbilityDurationChanged?.Invoke(AbilityType.Shield, _shieldDuration - previousDuration);
        ShowGlobalNotification(
            correct
                ? $"Integrity Tower – Shield boosted! Duration: {_shieldDuration:F1}s"
                : $"Integrity Tower – Wrong asset! Shield reduced to: {_shieldDuration:F1}s"
        );
    }

    /// <summary>
    /// Called when an asset is placed in the Confidentiality tower's usage point.
    /// </summary>
    private void OnConfidentialityAssetPlaced(Asset asset)
    {
        Debug.Log($"[TowerGameManager] OnConfidentialityAssetPlaced fired with asset: {asset?.ItemName}");

        // Same flow as the Integrity handler, but feeding the Cloak duration; asset must be
        // non-null here too.
        bool correct = asset.AssetClass == Asset.AssetType.Confidentiality;
        ConfidentialityTowerPoint.SetAcceptFX(correct);
        float previousDuration = _cloakDuration;

        AdjustDuration(ref _cloakDuration, correct);
        // On wrong asset, damage the tower
        if (!correct && ConfidentialityTowerhitPoint != null)
        {
            ConfidentialityTowerhitPoint.ApplyDamage(HealthDecreaseOnWrong);
        }
        // Cloak unlocks on any placement here, correct or wrong.
        _cloakUnlocked = true;
        Debug.Log($"[TowerGameManager] Cloak unlocked! _cloakUnlocked = {_cloakUnlocked}");

        OnAbilityDurationChanged?.Invoke(AbilityType.Cloak, _cloakDuration - previousDuration);
        ShowGlobalNotification(
            correct
                ? $"Confidentiality Tower – Cloak boosted! Duration: {_cloakDuration:F1}s"
                : $"Confidentiality Tower – Wrong asset! Cloak reduced to: {_cloakDuration:F1}s"
        );
    }

    /// <summary>
    /// Called when an asset is placed in the Availability tower's usage point.
    /// </summary>
    private void OnAvailabilityAssetPlaced(Asset asset)
    {
        Debug.Log($"[TowerGameManager] OnAvailabilityAssetPlaced fired with asset: {asset?.ItemName}");

        // Same flow again for the Availability duration; a wrong asset damages the Availability
        // tower's hit point.
        bool correct = asset.AssetClass == Asset.AssetType.Availability;
        AvailabilityTowerPoint.SetAcceptFX(correct);
        float previousDuration = _availabilityDuration;

        AdjustDuration(ref _availabilityDuration, correct);
        // On wrong asset, damage the tower
        if (!correct && AvailabilityTowerhitPoint != null)
        {
            AvailabilityTowerhitPoint.ApplyDamage(HealthDecreaseOnWrong);
        }
        // Unlocks on any placement, as in the other two handlers.
        _availabilityUnlocked = true;
        Debug.Log($"[TowerGameManager] Availability unlocked! _availabilityUnlocked = {_availabilityUnlocked}");

        OnAbilityDurationChanged?.Invoke(AbilityType.Availability, _availabilityDuration - previousDuration);
        ShowGlobalNotification(
            correct
                ? $"Availability Tower – Reducer boosted! Duration: {_availabilityDuration:F1}s"
                : $"Availability Tower – Wrong asset! Reducer reduced to: {_availabilityDuration:F1}s"
        );
    }

    // =========================================================================
    //  DURATION ADJUSTMENT
    // =========================================================================

    private void AdjustDuration(ref float duration, bool correct)
    {
        // Correct placements add with no cap, and wrong ones subtract and clamp at MinDuration.
        // With the defaults, 10 becomes 15 on a correct asset and 7 on a wrong one.
        if (correct)
            duration += DurationIncreaseOnCorrect;
        else
            duration = Mathf.Max(duration - DurationDecreaseOnWrong, MinDuration);
    }

    /// <summary>
    /// Leaves Health unchanged for a correct placement. Otherwise it subtracts
    /// HealthDecreaseOnWrong and clamps at zero, so 20 becomes 0 with the default of 30.
    /// </summary>
    private void AdjustHealth(ref float Health, bool correct)
    {
        if (correct)
        return;
    Health = Mathf.Max(Health - HealthDecreaseOnWrong, 0f);
    }

    // =========================================================================
    //  ABILITY FIRING
    // =========================================================================

    /// <summary>Called by the Shield ability button in the minigame UI.</summary>
    public void ActivateShieldAbility()
    {
        // Fires only when unlocked, not already active and fully off cooldown, so a press during
        // the window or the cooldown is ignored without any message. The Cloak and Availability
        // methods use the same three checks.
        if (!_shieldUnlocked || _shieldActive || _shieldCooldownRemaining > 0f) return;
        // The guard above means no Shield window is running at this point; the stop applies only
        // to a stored handle from an earlier run.
        if (_shieldCoroutine != null) StopCoroutine(_shieldCoroutine);
        _shieldCoroutine = StartCoroutine(ShieldRoutine());
    }

    /// <summary>Called by the Cloak ability button in the minigame UI.</summary>
    public void ActivateCloakAbility()
    {
        if (!_cloakUnlocked || _cloakActive || _cloakCooldownRemaining > 0f) return;
        if (_cloakCoroutine != null) StopCoroutine(_cloakCoroutine);
        _cloakCoroutine = StartCoroutine(CloakRoutine());
    }

    /// <summary>Called by the Availability ability button in the minigame UI.</summary>
    public void ActivateAvailabilityAbility()
    {
        if (!_availabilityUnlocked || _availabilityActive || _availabilityCooldownRemaining > 0f) return;
        if (_availabilityCoroutine != null) StopCoroutine(_availabilityCoroutine);
        _availabilityCoroutine = StartCoroutine(AvailabilityRoutine());
    }

    // =========================================================================
    //  ABILITY COROUTINES
    // =========================================================================

    // SHIELD -------------------------------------------------------------------
    IEnumerator ShieldRoutine()
    {
        // The window length is copied from _shieldDuration once, so placements made during the
        // window change the next activation, not this one.
        _shieldActive        = true;
        _shieldActiveRemaining = _shieldDuration;
        OnShieldActivated?.Invoke();
        SetShieldObjects(true);

        Debug.Log($"[GameManager] Shield ACTIVE for {_shieldDuration:F1}s");

        // Tick down the active window
        while (_shieldActiveRemaining > 0f)
        {
            // A per-frame countdown keeps ShieldActiveRemaining readable while the window runs.
            // The loop ends on the first frame the value reaches zero or below.
            _shieldActiveRemaining -= Time.deltaTime;
            yield return null;
        }

        // Set to exactly 0 because the last frame usually overshoots below zero.
        _shieldActiveRemaining = 0f;
        _shieldActive      = false;
        OnShieldDeactivated?.Invoke();
        SetShieldObjects(false);
        Debug.Log("[GameManager] Shield DEACTIVATED – starting cooldown.");

        // Cooldown runs independently afterwards
        if (_shieldCooldownCoroutine != null) StopCoroutine(_shieldCooldownCoroutine);
        // Started as its own coroutine with its own handle, so ApplyCooldownReduction can stop and
        // restart only the cooldown.
        _shieldCooldownCoroutine = StartCoroutine(CooldownRoutine(
            ShieldCooldown,
            v => _shieldCooldownRemaining = v,
            "Shield"));
    }

    // CLOAK --------------------------------------------------------------------
    IEnumerator CloakRoutine()
    {
        // Same structure as ShieldRoutine, using the Cloak objects and also hiding the target
        // renderers for the window.
        _cloakActive         = true;
        _cloakActiveRemaining = _cloakDuration;
        OnCloakActivated?.Invoke();
        SetCloakObjects(true);
        // The renderers are hidden in addition to the cloak objects and are re-enabled when the
        // window ends or ResetState runs. Any renderer in the list is forced visible at that point,
        // whatever its state was before.
        SetRenderersVisible(false);

        Debug.Log($"[GameManager] Cloak ACTIVE for {_cloakDuration:F1}s");

        while (_cloakActiveRemaining > 0f)
        {
            _cloakActiveRemaining -= Time.deltaTime;
            yield return null;
        }

        // The renderers come back in the same frame the cloak objects are hidden, when the window
        // ends.
        _cloakActiveRemaining = 0f;
        _cloakActive      = false;
        OnCloakDeactivated?.Invoke();
        SetCloakObjects(false);
        SetRenderersVisible(true);
        Debug.Log("[GameManager] Cloak DEACTIVATED – starting cooldown.");

        // The Cloak cooldown uses the same separate-handle pattern as Shield.
        if (_cloakCooldownCoroutine != null) StopCoroutine(_cloakCooldownCoroutine);
        _cloakCooldownCoroutine = StartCoroutine(CooldownRoutine(
            CloakCooldown,
            v => _cloakCooldownRemaining = v,
            "Cloak"));
    }

    // AVAILABILITY -------------------------------------------------------------
    IEnumerator AvailabilityRoutine()
    {
        // Same window-then-cooldown pattern as the other two, plus a one-off cut to the Shield and
        // Cloak cooldowns when the window opens.
        _availabilityActive         = true;
        _availabilityActiveRemaining = _availabilityDuration;
        OnAvailabilityActivated?.Invoke();
        SetAvailabilityObjects(true);

        // Runs once at activation, not per frame. A cooldown that starts later, including one that
        // begins while Availability is still active, is not cut.
        ApplyCooldownReduction();

        Debug.Log($"[GameManager] Availability ACTIVE for {_availabilityDuration:F1}s");

        while (_availabilityActiveRemaining > 0f)
        {
            _availabilityActiveRemaining -= Time.deltaTime;
            yield return null;
        }

        _availabilityActiveRemaining = 0f;
        _availabilityActive      = false;
        OnAvailabilityDeactivated?.Invoke();
        SetAvailabilityObjects(false);
        Debug.Log("[GameManager] Availability DEACTIVATED – starting cooldown.");

        // Availability's own cooldown begins only after its window ends, and
        // ApplyCooldownReduction touches only Shield and Cloak, so its cut never applies to
        // itself.
        if (_availabilityCooldownCoroutine != null) StopCoroutine(_availabilityCooldownCoroutine);
        _availabilityCooldownCoroutine = StartCoroutine(CooldownRoutine(
            AvailabilityCooldown,
            v => _availabilityCooldownRemaining = v,
            "Availability"));
    }

    // =========================================================================
    //  OBJECT / VISIBILITY HELPERS
    // =========================================================================

    void SetShieldObjects(bool active)
    {
        // Each of the three objects is optional, and null ones are skipped.
        if (ShieldOnIntegrityTower != null)      ShieldOnIntegrityTower.SetActive(active);
        if (ShieldOnConfidentialityTower != null) ShieldOnConfidentialityTower.SetActive(active);
        if (ShieldOnAvailabilityTower != null)   ShieldOnAvailabilityTower.SetActive(active);
    }

    void SetCloakObjects(bool active)
    {
        // ParticleSystem.Play is called after every SetActive here, whether active is true or
        // false.
        if (CloakOnIntegrityTower != null)      {
            CloakOnIntegrityTower.SetActive(active);
            var ps = CloakOnIntegrityTower.GetComponent<ParticleSystem>();
            if (ps != null) ps.Play(); }
        if (CloakOnConfidentialityTower != null) {
            CloakOnConfidentialityTower.SetActive(active);
            var ps = CloakOnConfidentialityTower.GetComponent<ParticleSystem>();
            if (ps != null) ps.Play(); }
        if (CloakOnAvailabilityTower != null)   {
            CloakOnAvailabilityTower.SetActive(active);
            var ps = CloakOnAvailabilityTower.GetComponent<ParticleSystem>();
            if (ps != null) ps.Play(); }
    }

    /// <summary>
    /// Called with true when the Availability window opens, and with false when it closes or on
    /// ResetState.
    /// </summary>
    void SetAvailabilityObjects(bool active)
    {
        if (AvailabilityOnIntegrityTower != null)      AvailabilityOnIntegrityTower.SetActive(active);
        if (AvailabilityOnConfidentialityTower != null) AvailabilityOnConfidentialityTower.SetActive(active);
        if (AvailabilityOnAvailabilityTower != null)   AvailabilityOnAvailabilityTower.SetActive(active);
    }

    // =========================================================================
    //  AVAILABILITY EFFECT – cooldown reduction
    // =========================================================================

    /// <summary>
    /// Cuts the remaining cooldown of Shield and Cloak by CooldownReductionFactor
    /// the moment the Availability ability fires.
    /// </summary>
    void ApplyCooldownReduction()
    {
        // Only a cooldown still counting down is touched. At 0 the ability is already ready and no
        // coroutine is started.
        if (_shieldCooldownRemaining > 0f)
        {
            // With the default factor 0.5, 24 seconds left becomes 12. Mathf.Max keeps the result
            // at or above zero even for a factor above 1 assigned from code.
            float reduction = _shieldCooldownRemaining * CooldownReductionFactor;
            _shieldCooldownRemaining = Mathf.Max(0f, _shieldCooldownRemaining - reduction);
            // Restart the shield cooldown coroutine from its new total
            if (_shieldCooldownCoroutine != null) StopCoroutine(_shieldCooldownCoroutine);
            // The old coroutine would write its own count over the reduced value on its next
            // frame. So it is stopped, and a new one counts down from the reduced value and still
            // posts the usual ready notice.
            _shieldCooldownCoroutine = StartCoroutine(CooldownRoutine(
                _shieldCooldownRemaining,
                v => _shieldCooldownRemaining = v,
                "Shield"));
            Debug.Log($"[GameManager] Shield cooldown cut to {_shieldCooldownRemaining:F1}s");
        }

        // Cloak's remaining cooldown gets the same cut and coroutine restart as Shield's.
        if (_cloakCooldownRemaining > 0f)
        {
            float reduction = _cloakCooldownRemaining * CooldownReductionFactor;
            _cloakCooldownRemaining = Mathf.Max(0f, _cloakCooldownRemaining - reduction);
            if (_cloakCooldownCoroutine != null) StopCoroutine(_cloakCooldownCoroutine);
            _cloakCooldownCoroutine = StartCoroutine(CooldownRoutine(
                _cloakCooldownRemaining,
                v => _cloakCooldownRemaining = v,
                "Cloak"));
            Debug.Log($"[GameManager] Cloak cooldown cut to {_cloakCooldownRemaining:F1}s");
        }
    }

    // =========================================================================
    //  COOLDOWN COROUTINE (shared by all three abilities)
    // =========================================================================

    /// <param name="duration">Starting cooldown value in seconds.</param>
    /// <param name="setter">Callback that receives the remaining time each frame.</param>
    /// <param name="label">Used for the notification message.</param>
    IEnumerator CooldownRoutine(float duration, System.Action<float> setter, string label)
    {
        // Counts down by frame time and pushes the clamped value into the caller's field through
        // setter, so it touches no ability field directly. A duration of 0 skips the loop and
        // reports ready at once, as happens when CooldownReductionFactor is 1.
        float remaining = duration;
        while (remaining > 0f)
        {
            remaining -= Time.deltaTime;
            setter(Mathf.Max(0f, remaining));
            yield return null;
        }
        // Forces an exact 0 after the loop, then announces readiness with a 2 second notice that
        // replaces any message still showing.
        setter(0f);
        Debug.Log($"[GameManager] {label} ability ready.");
        ShowGlobalNotification($"{label} ability ready!", 2f);
    }

    // =========================================================================
    //  RENDERER VISIBILITY
    // =========================================================================

    void SetRenderersVisible(bool visible)
    {
        // Null entries in the list are skipped.
        foreach (var r in CloakTargetRenderers)
            if (r != null) r.enabled = visible;
    }

    // =========================================================================
    //  UI UPDATE
    // =========================================================================

    void UpdateAllUI()
    {
        // Ability buttons: show only when unlocked AND off cooldown AND not active
        if (ShieldAbilityButton != null)
            ShieldAbilityButton.SetActive(_shieldUnlocked && !_shieldActive && _shieldCooldownRemaining <= 0f);

        if (CloakAbilityButton != null)
            CloakAbilityButton.SetActive(_cloakUnlocked && !_cloakActive && _cloakCooldownRemaining <= 0f);

        if (AvailabilityAbilityButton != null)
            AvailabilityAbilityButton.SetActive(_availabilityUnlocked && !_availabilityActive && _availabilityCooldownRemaining <= 0f);

        // Status text
        UpdateStatusText(ShieldStatusText,      _shieldUnlocked,      _shieldActive,      _shieldCooldownRemaining,      _shieldDuration,      "Shield");
        UpdateStatusText(CloakStatusText,       _cloakUnlocked,       _cloakActive,       _cloakCooldownRemaining,       _cloakDuration,       "Cloak");
        UpdateStatusText(AvailabilityStatusText,_availabilityUnlocked,_availabilityActive,_availabilityCooldownRemaining,_availabilityDuration,"Availability");
    }

    /// <summary>
    /// Picks one state in the order Locked, ACTIVE, Cooldown, Ready. ACTIVE and Ready show the
    /// stored duration, not the time left, and F0 rounds, so a 9.6 second cooldown prints as 10s.
    /// </summary>
    void UpdateStatusText(Text label, bool unlocked, bool active, float cooldown, float duration, string name)
    {
        if (label == null) return;

        if (!unlocked)
            label.text = $"{name}: Locked";
        else if (active)
            label.text = $"{name}: ACTIVE ({duration:F0}s)";
        else if (cooldown > 0f)
            label.text = $"{name}: Cooldown ({cooldown:F0}s)";
        else
            label.text = $"{name}: Ready ({duration:F0}s)";
    }

    // =========================================================================
    //  NOTIFICATIONS
    // =========================================================================

    void ShowGlobalNotification(string message, float duration = 3f)
    {
        // Messages are dropped without effect when no label is assigned.
        if (GlobalNotification == null) return;
        // The previous routine is stopped so its timer cannot blank this newer message. A 2 second
        // ready notice followed one second later by a 3 second placement notice stays visible the
        // full 3 seconds.
        if (_notificationCoroutine != null) StopCoroutine(_notificationCoroutine);
        _notificationCoroutine = StartCoroutine(NotificationRoutine(message, duration));
    }

    IEnumerator NotificationRoutine(string message, float duration)
    {
        GlobalNotification.text = message;
        yield return new WaitForSeconds(duration);
        // The label's text is emptied; the label object itself stays active.
        GlobalNotification.text = "";
    }

    // =========================================================================
    //  PUBLIC QUERY PROPERTIES
    // =========================================================================

    public bool ShieldUnlocked      => _shieldUnlocked;
    /// <summary>
    /// Read-only views of the private state, for other scripts and UI.
    /// </summary>
    public bool CloakUnlocked       => _cloakUnlocked;
    public bool AvailabilityUnlocked => _availabilityUnlocked;
    public bool IsShieldActive      => _shieldActive;
    public bool IsCloakActive       => _cloakActive;
    public bool IsAvailabilityActive => _availabilityActive;

    /// <summary>Time left locked out before Shield can fire again (0 = ready).</summary>
    public float ShieldCooldownRemaining   => _shieldCooldownRemaining;
    public float CloakCooldownRemaining    => _cloakCooldownRemaining;
    public float AvailabilityCooldownRemaining => _availabilityCooldownRemaining;

    /// <summary>Current active-window duration (grows/shrinks with tower assets).</summary>
    public float ShieldDuration      => _shieldDuration;
    /// <summary>
    /// These reflect each AdjustDuration change at once, including changes made while that
    /// ability's window is running.
    /// </summary>
    public float CloakDuration       => _cloakDuration;
    public float AvailabilityDuration => _availabilityDuration;

    /// <summary>How many seconds of active time are left right now.</summary>
    public float ShieldActiveRemaining      => Mathf.Max(0f, _shieldActiveRemaining);
    /// <summary>
    /// Clamped to 0 because the active countdown can sit just below zero for one frame before its
    /// routine resets it.
    /// </summary>
    public float CloakActiveRemaining       => Mathf.Max(0f, _cloakActiveRemaining);
    public float AvailabilityActiveRemaining => Mathf.Max(0f, _availabilityActiveRemaining);
}
