using UnityEngine;

/// <summary>
/// Mobile-session input glue. On a mobile session it creates the MobileInteractionButton pill
/// (whose label and action AssetController, Assets and CrateOpener set by context), and while the
/// pill is active a gamepad A press fires it through MobileInteractionButton.PressActive; the same
/// press is kept from jumping by MobileInteractionButton.IsVisible. On desktop it turns itself off
/// and the pill's Instance stays null.
/// </summary>
public class MobileTouchInput : MonoBehaviour
{
    [Header("Mobile Detection")]
    [Tooltip("Force mobile mode on in the Editor for testing. Has no effect in a real device build.")]
    public bool ForceSimulateMobile = false;

    private bool IsMobileSession => Application.isMobilePlatform || ForceSimulateMobile;

    void Awake()
    {
        if (!IsMobileSession) { enabled = false; return; }

        // Created in Awake so that AssetController, Assets and CrateOpener see the Instance from
        // their first Update and leave their keyboard paths to the pill.
        if (MobileInteractionButton.Instance == null)
            new GameObject("MobileInteractionButton").AddComponent<MobileInteractionButton>();
    }

    void Update()
    {
        HandlePanelHotkeys();
    }

    /// <summary>Gamepad A presses the pill while it is active (not while paused).</summary>
    private void HandlePanelHotkeys()
    {
        if (MobileInteractionButton.IsActive && GamepadInput.InteractDown())
            MobileInteractionButton.PressActive();
    }
}
