using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tower ability input. Starts disabled; AssetController.ActivateTower enables it once the first
/// tower is built. While enabled, Y / X / B (keyboard, or the pad's Y / X / B buttons) fire the
/// Shield, Cloak and Availability abilities through TowerGameManager, which ignores a press while
/// that ability is locked, active or cooling down. The ability buttons (the objects
/// TowerGameManager shows only when an ability is ready) fire the same calls when tapped.
/// </summary>
public class TowerAbilityHUD : MonoBehaviour
{
    [Tooltip("Falls back to TowerGameManager.Instance when empty.")]
    public TowerGameManager GameManager;

    [Header("Ability Buttons")]
    public Button ShieldButton;
    public Button CloakButton;
    public Button AvailabilityButton;

    /// <summary>Set by MobileUIOverride. On mobile the keyboard keys are skipped; buttons and pad still work.</summary>
    [HideInInspector] public bool IsMobile;

    private TowerGameManager Manager => GameManager != null ? GameManager : TowerGameManager.Instance;

    void Awake()
    {
        if (ShieldButton != null)       ShieldButton.onClick.AddListener(ActivateShield);
        if (CloakButton != null)        CloakButton.onClick.AddListener(ActivateCloak);
        if (AvailabilityButton != null) AvailabilityButton.onClick.AddListener(ActivateAvailability);
        // Off until a tower exists; AssetController.ActivateTower turns it on.
        enabled = false;
    }

    void Update()
    {
        if (GamepadInput.UIBlocking) return;   // paused or a modal is up
        if (Pressed(KeyCode.Y, GamepadInput.Y)) ActivateShield();
        if (Pressed(KeyCode.X, GamepadInput.X)) ActivateCloak();
        if (Pressed(KeyCode.B, GamepadInput.B)) ActivateAvailability();
    }

    private bool Pressed(KeyCode key, KeyCode padButton)
    {
        return (!IsMobile && Input.GetKeyDown(key)) || GamepadInput.Down(padButton);
    }

    public void ActivateShield()       { if (Manager != null) Manager.ActivateShieldAbility(); }
    public void ActivateCloak()        { if (Manager != null) Manager.ActivateCloakAbility(); }
    public void ActivateAvailability() { if (Manager != null) Manager.ActivateAvailabilityAbility(); }
}
