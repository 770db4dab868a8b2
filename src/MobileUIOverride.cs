/*
 * Pushes mobile-specific layout, font, camera and joystick settings from this one
 * Inspector-configured component into the scene's GameUISystem, TopDownCamera and joystick canvas,
 * and does nothing unless the session counts as mobile. Awake sets the IsMobile flags on the UI,
 * ability HUD and player controller. It then patches the joystick CanvasScaler, copies layout
 * values and guard rects into GameUI and the camera, and switches GameUI to mobile onboarding
 * prompts. Start adds one more GameUI call for line spacing. Every target is optional, and a
 * missing one only skips its own step.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileUIOverride : MonoBehaviour
{
    // ----------------------------------------------------------------
    // SCENE REFERENCES — assign all of these in the Inspector
    // ----------------------------------------------------------------

    [Header("Scene References")]
    public GameUISystem GameUI;
    /// <summary>
    /// Each scene reference may be left empty; every method null-checks its target first, so a
    /// partial setup patches only what is assigned.
    /// </summary>
    public TowerAbilityHUD AbilityHUD;
    public PlayerController PlayerCtrl;
    public TopDownCamera TopDownCam;

    [Tooltip("The joystick Canvas prefab in the scene — its CanvasScaler is patched for landscape mobile.")]
    public Canvas JoystickCanvas;

    // ----------------------------------------------------------------
    // LAYOUT
    // ----------------------------------------------------------------

    [Header("Layout")]
    [Tooltip("Info panel card width at 1920 reference — roughly 75% of screen.")]
    public float CardW = 1440f;
    [Tooltip("Info panel card height at 1080 reference.")]
    public float CardH = 900f;
    [Tooltip("Height of pause/instructions sheet panels as a fraction of 1080p.")]
    public float SheetHeightFraction = 0.82f;

    // ----------------------------------------------------------------
    // FONT SCALE
    // ----------------------------------------------------------------

    [Header("Font Scale")]
    public float MobileScale = 1.55f;

    // ----------------------------------------------------------------
    // SIDEBAR + PROMPT
    // ----------------------------------------------------------------

    [Header("Sidebar & Prompt")]
    public float SidebarBodyFontSize       = 22f;
    public float AssetModalBodyFontSize    = 22f;
    public float QuizOptionScale           = 1.50f;
    public float PromptW                   = 520f;
    public float PromptH                   = 140f;

    // ----------------------------------------------------------------
    // ASSET MODAL MOBILE GEOMETRY
    // ----------------------------------------------------------------

    [Header("Asset Modal — Mobile Layout")]
    public float AssetModalMobileHeight         = 660f;
    public float AssetModalMobileTitleFontSize  = 34f;
    public float AssetModalMobileTitleY         = 36f;
    public float AssetModalMobileBodyHeight     = 360f;
    public float AssetModalMobileButtonHeight   = 80f;
    public float AssetModalMobileButtonFontSize = 26f;
    public float AssetModalMobileButtonY        = 20f;
    public float AssetModalMobileButtonInset    = 36f;

    // ----------------------------------------------------------------
    // GAME OVER MOBILE GEOMETRY
    // ----------------------------------------------------------------

    [Header("Game Over — Mobile Layout")]
    public float GameOverMobileHeight          = 660f;
    public float GameOverMobileHeadFontSize    = 42f;
    public float GameOverMobileSubFontSize     = 18f;
    public float GameOverMobileScoreFontSize   = 88f;
    public float GameOverMobileScorePad        = 32f;
    public float GameOverMobileButtonY         = 20f;
    public float GameOverMobileButtonHeight    = 72f;
    public float GameOverMobileButtonFontSize  = 22f;
    public float GameOverMobileButtonInset     = 190f;
    public float GameOverMobileButtonGap       = 10f;

    // ----------------------------------------------------------------
    // ABILITY HUD
    // ----------------------------------------------------------------

    [Header("Ability HUD")]
    public float AbilityBtnHeight      = 64f;
    public Vector2 AbilityCardSize     = new Vector2(180f, 180f);
    public int AbilityHeaderFontSize   = 17;

    // ----------------------------------------------------------------
    // CAMERA
    // ----------------------------------------------------------------

    [Header("Pinch Zoom")]
    public float PinchSensitivity = 0.05f;

    // ----------------------------------------------------------------
    // PINCH GUARD RECTS
    // ----------------------------------------------------------------

    [Header("Pinch Guard Rects")]
    public RectTransform LeftJoystickRect;
    /// <summary>
    /// Handed only to GameUI; the camera never receives this rect.
    /// </summary>
    public RectTransform RightJoystickRect;
    /// <summary>
    /// Paired with FireButtonGuardRadius and given to TopDownCam only.
    /// </summary>
    public RectTransform FireButtonRect;

    [Header("Joystick Guard Radii")]
    [Tooltip("Guard radius around the left joystick in screen pixels")]
    public float LeftJoystickGuardRadius = 120f;

    [Tooltip("Guard radius around the fire button in screen pixels")]
    public float FireButtonGuardRadius = 80f;

    // ----------------------------------------------------------------
    // MOBILE DETECTION
    // ----------------------------------------------------------------

    [Header("Mobile Detection")]
    [Tooltip("Force mobile mode on in the Editor for testing. Has no effect in a real device build.")]
    public bool ForceSimulateMobile = false;

    /// <summary>
    /// True when either the platform reports mobile or the force flag is set, so the flag can only
    /// turn mobile mode on, never off on a device.
    /// </summary>
    private bool IsMobileSession => Application.isMobilePlatform || ForceSimulateMobile;

    // ----------------------------------------------------------------
    // LIFECYCLE
    // ----------------------------------------------------------------

    void Awake()
    {
        // On a non-mobile session none of the targets are touched, and they keep their own values.
        if (!IsMobileSession) return;

        SetIsMobileFlags();
        ApplyCanvasScaler();
        ApplyGameUIFields();
        ApplyAbilityHUDFields();
        ApplyPlayerControllerFields();
        ApplyTopDownCameraFields();
    }

    /// <summary>
    /// Unity runs every active scene object's Awake before any Start, so by now all values written
    /// in Awake are already on the targets.
    /// </summary>
    void Start()
    {
        if (!IsMobileSession) return;

        ApplyPostInitPass();
    }

    // ----------------------------------------------------------------
    // INTERNAL METHODS
    // ----------------------------------------------------------------

    private void SetIsMobileFlags()
    {
        // Flags are set before any field copies, so they are already in place when
        // UseMobileOnboardingPrompts runs later in the same Awake.
        if (GameUI != null)    GameUI.IsMobile    = true;
        if (AbilityHUD != null) AbilityHUD.IsMobile = true;
        if (PlayerCtrl != null) PlayerCtrl.IsMobile = true;
    }

    private void ApplyCanvasScaler()
    {
        ApplyScaler(JoystickCanvas);
    }

    /// <summary>
    /// Scales from a 1920x1080 reference and matches width only (matchWidthOrHeight 0). A
    /// 2400-pixel-wide screen gives a scale factor of 2400/1920 = 1.25 whatever its height, so the
    /// horizontal proportions of the layout are kept.
    /// </summary>
    private void ApplyScaler(Canvas c)
    {
        if (c == null) return;
        var scaler = c.GetComponent<CanvasScaler>();
        // A canvas without a CanvasScaler is left as it is; no scaler is added.
        if (scaler == null) return;

        scaler.uiScaleMode             = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution     = new Vector2(1920f, 1080f);
        scaler.screenMatchMode         = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        scaler.matchWidthOrHeight      = 0f;
    }

    private void ApplyGameUIFields()
    {
        if (GameUI == null) return;

        // The same left-joystick RectTransform instance is also given to TopDownCam, so both
        // components read one object.
        GameUI.LeftJoystickRect       = LeftJoystickRect;
        GameUI.RightJoystickRect      = RightJoystickRect;

        GameUI.MobileScale            = MobileScale;
        // Sheet height is stored in reference pixels: with the default fraction 0.82 this is 1080
        // × 0.82 = 885.6.
        GameUI.SheetH                 = 1080f * SheetHeightFraction;
        GameUI.CardW                  = CardW;
        GameUI.CardH                  = CardH;
        GameUI.SidebarBodyFontSize    = SidebarBodyFontSize;
        GameUI.AssetModalBodyFontSize = AssetModalBodyFontSize;
        GameUI.QuizOptionScale        = QuizOptionScale;
        GameUI.PromptW                = PromptW;
        GameUI.PromptH                = PromptH;

        // The asset-modal and game-over values below are copied unchanged into GameUI's same-named
        // fields and replace whatever GameUI held for them.
        GameUI.AssetModalMobileHeight         = AssetModalMobileHeight;
        GameUI.AssetModalMobileTitleFontSize  = AssetModalMobileTitleFontSize;
        GameUI.AssetModalMobileTitleY         = AssetModalMobileTitleY;
        GameUI.AssetModalMobileBodyHeight     = AssetModalMobileBodyHeight;
        GameUI.AssetModalMobileButtonHeight   = AssetModalMobileButtonHeight;
        GameUI.AssetModalMobileButtonFontSize = AssetModalMobileButtonFontSize;
        GameUI.AssetModalMobileButtonY        = AssetModalMobileButtonY;
        GameUI.AssetModalMobileButtonInset    = AssetModalMobileButtonInset;

        GameUI.GameOverMobileHeight         = GameOverMobileHeight;
        GameUI.GameOverMobileHeadFontSize   = GameOverMobileHeadFontSize;
        GameUI.GameOverMobileSubFontSize    = GameOverMobileSubFontSize;
        GameUI.GameOverMobileScoreFontSize  = GameOverMobileScoreFontSize;
        GameUI.GameOverMobileScorePad       = GameOverMobileScorePad;
        GameUI.GameOverMobileButtonY        = GameOverMobileButtonY;
        GameUI.GameOverMobileButtonHeight   = GameOverMobileButtonHeight;
        GameUI.GameOverMobileButtonFontSize = GameOverMobileButtonFontSize;
        GameUI.GameOverMobileButtonInset    = GameOverMobileButtonInset;
        GameUI.GameOverMobileButtonGap      = GameOverMobileButtonGap;

        // Called last, after every layout field above has been written.
        GameUI.UseMobileOnboardingPrompts();
    }

    private void ApplyAbilityHUDFields()   { if (AbilityHUD == null) return; }
    private void ApplyPlayerControllerFields() { if (PlayerCtrl == null) return; }

    /// <summary>
    /// Copies the pinch sensitivity plus the left joystick and fire button rects with their pixel
    /// guard radii; only these two controls get a guard on the camera.
    /// </summary>
    private void ApplyTopDownCameraFields()
    {
        if (TopDownCam == null) return;

        TopDownCam.PinchSensitivity       = PinchSensitivity;
        TopDownCam.LeftJoystickRect       = LeftJoystickRect;
        TopDownCam.LeftJoystickGuardRadius = LeftJoystickGuardRadius;
        TopDownCam.FireButtonRect         = FireButtonRect;
        TopDownCam.FireButtonGuardRadius  = FireButtonGuardRadius;
        // Assigned even when PlayerCtrl is null, so the camera can end up holding a null
        // controller.
        TopDownCam.MobilePlayerController = PlayerCtrl;
    }

    private void ApplyPostInitPass()
    {
        // Runs once, from Start, and only when GameUI is set; the spacing value 8 is passed
        // through as is.
        if (GameUI != null)
            GameUI.ApplyMobileLineSpacing(8f);
    }
}
