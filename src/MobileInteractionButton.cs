using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// A single mobile-only pill button centred at the bottom of the screen.
/// Instantiated automatically by MobileTouchInput when the game detects mobile.
///
/// Usage from any controller:
///
///   // Show the button with a custom label and callback:
///   MobileInteractionButton.Show("Exit Vehicle", () => exitController.ExitSimulate());
///
///   // Hide it when no longer needed:
///   MobileInteractionButton.Hide();
///
/// The static instance is null on desktop — always null-check before calling.
/// </summary>
public class MobileInteractionButton : MonoBehaviour
{
    // ---------------------------------------------------------------
    // Static accessor
    // ---------------------------------------------------------------

    private static bool _shown = false;

    /// <summary>
    /// Guard window for the gamepad jump press. Show() resets the frame counter and
    /// only clears _shown on the SAME press that triggered the buy (same frame). When the
    /// dismissing press comes later (e.g. opening a crate), _shown is already false during
    /// Update(), so the jump check fired. By keeping IsVisible true for a time window after
    /// hide, we block the same press that dismissed the button.
    /// </summary>
    private static int _lastShownFrame = -10;
    /// <summary>
    /// Static copy of HideBufferSeconds; Awake sets it so the static IsVisible can read it without
    /// an instance.
    /// </summary>
    private static float _hideBufferSeconds = 0.25f;
    private static float _hiddenAt = -10f;

    /// <summary>
    /// Returns true when the button is actually visible — either shown this frame or
    /// within HideBufferSeconds of the last hide. Prevents the press that dismissed
    /// the button from also being treated as a jump.
    /// </summary>
    public static bool IsVisible
    {
        get
        {
            // Counts as visible while shown, on the frame of Show and the frame after it, and for
            // the buffer time after Hide. Unscaled time keeps the buffer running while the game is
            // paused.
            return _shown ||
                (Time.frameCount - _lastShownFrame <= 1) ||
                (Time.unscaledTime - _hiddenAt <= _hideBufferSeconds);
        }
    }

    /// <summary>The singleton instance. Null when not in mobile mode.</summary>
    public static MobileInteractionButton Instance { get; private set; }

    // ---------------------------------------------------------------
    // Inspector fields
    // ---------------------------------------------------------------

    [Header("Gamepad Jump Guard")]
    [Tooltip("Seconds after the interaction button hides during which gamepad A still counts as " +
             "'button was up' rather than jump. Prevents the press that dismisses the button (e.g. " +
             "opening a crate) from also triggering a jump.")]
    public float HideBufferSeconds = 0.25f;
    [Header("Layout")]
    [Tooltip("Distance from the bottom-centre of the screen in reference pixels.")]
    public float BottomOffset = 220f;
    [Tooltip("Button width in reference pixels.")]
    public float ButtonWidth = 360f;
    [Tooltip("Button height in reference pixels.")]
    public float ButtonHeight = 80f;

    [Header("Appearance")]
    [Tooltip("Button background color.")]
    public Color ButtonColor = new Color(0.22f, 0.42f, 0.96f, 1f);
    [Tooltip("Button label font asset (TextMeshPro)")]
    public TMP_FontAsset ButtonFont;
    
    private Canvas         _canvas;
    private RectTransform  _btnRT;
    private Image          _btnImg;
    private TextMeshProUGUI _btnLbl;
    private Button         _btn;
    private bool           _built;

    [Header("Pulse Animation")]
    [Tooltip("Enable pulse animation when button appears")]
    public bool EnablePulseAnimation = true;
    
    [Tooltip("Pulses per second (e.g. 1.2 = slightly faster than once a second)")]
    public float PulseFrequency = 1.2f;

    [Tooltip("How much the button scales up at peak (e.g. 0.08 = 8% larger)")]
    public float PulseScale = 0.08f;

    private int _pulseTweenId = -1;
    bool _shakeStarted;
    private AssetController _assetController;

    void Awake()
    {
        // A second button destroys itself; the first one stays the instance.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        // Reset static visibility state on each new button instance
        // This prevents _shown from being true when MobileTouchInput creates a fresh instance
        _shown = false;
        // These start values are far enough back that IsVisible reads false until the first Show
        // or Hide.
        _lastShownFrame = -10;
        _hiddenAt = -10f;
        _hideBufferSeconds = HideBufferSeconds;
    }

    void Start()
    {
        BuildButton();
        _assetController = FindObjectOfType<AssetController>();
    }
    
    static readonly Color TextColor  = Color.white;

    public static void Show(string label, UnityAction callback)
    {
        // Calls made before Start has built the button are dropped rather than queued.
        if (Instance == null || !Instance._built) return;

        Instance._btnLbl.text = label;
        // Clears earlier listeners so one press runs only the most recent callback.
        Instance._btn.onClick.RemoveAllListeners();
        Instance._btn.onClick.AddListener(callback);
        Instance._btnRT.gameObject.SetActive(true);
        // Reflect "A / tap this button" prompt in the badge whenever a controller shows it.
        Instance.RefreshGamepadBadge();
        _shown           = true;
        // Stamps the frame so IsVisible holds true for this frame and the next, even if Hide runs
        // in between.
        _lastShownFrame  = Time.frameCount;

        // Start the shake animation when button appears
        if (Instance.EnablePulseAnimation && !Instance._shakeStarted)
        {
            Instance.RandomShake(Instance._btnRT);
            Instance._shakeStarted = true;
        }

        // Try to find AssetController reference if not already set
        if (Instance._assetController == null)
        {
            Instance._assetController = FindObjectOfType<AssetController>();
        }
        
        // Clear notification text if references exist and are valid
        if (Instance._assetController != null && Instance._assetController.UInotification != null)
        {
            // Showing the button clears AssetController's notification text, so the two never show
            // at once.
            Instance._assetController.UInotification.text = "";
        }
    }

    public static void Hide()
    {
        if (Instance == null || !Instance._built) return;

        Instance.StopPulse();
        Instance._btnRT.gameObject.SetActive(false);
        _shown        = false;
        // Hide time is taken on the unscaled clock, matching the check in IsVisible.
        _hiddenAt     = Time.unscaledTime;
    }

    // ---------------------------------------------------------------
    // Panel-navigation / generic aliases for MobileTouchInput hotkeys
    // ---------------------------------------------------------------
    // MobileTouchInput's gamepad confirm buttons focus the panel's primary Button and route
    // A through MobileInteractionButton.PressActive(). Panels that opt out of the touch
    // interaction button (non-mobile bank page uses a gold/grey pill) and rely on the regular
    // UI_Button flow in AssetController.Attempt() were unreachable on console; PressActive()
    // fires whichever Button is currently bound to the pill. Show/Hide cover panels that want
    // to drive the pill explicitly rather than routing its pill via Panel/Desk visibility.

    /// <summary>Visibility alias read by MobileTouchInput.HandleStateTransition when a page's
    /// confirm button path routes the A press to the mobile pill instead of a UI_Button.</summary>
    public static bool IsActive { get { return IsVisible; } }

    /// <summary>Fires the interaction button's currently-bound callback. No-op if hidden, which
    /// lets MobileTouchInput keep a uniform HandlePanelHotkeys path even on panels that rely on
    /// UI_Button paths directly (radio, narrative, etc.).</summary>
    public static void PressActive()
    {
        // Reads activeSelf rather than IsVisible, so a press during the hide buffer fires nothing.
        if (Instance == null || !Instance._built || !Instance._btnRT.gameObject.activeSelf)
            return;
        Instance._btn.onClick.Invoke();
    }

    // ---------------------------------------------------------------
    // Gamepad context badge
    // ---------------------------------------------------------------

    private Image _gamepadBadge;
    private bool  _badgeVisible;

    /// <summary>
    /// Shows the controller "A" glyph on the button's left edge ONLY in gamepad mode and
    /// while the button is visible. Mouse/touch users never see it; the badge auto-hides
    /// when the button hides or gamepad mode is off.
    /// </summary>
    private void RefreshGamepadBadge()
    {
        if (_gamepadBadge == null) return;
        bool want = GamepadInput.Enabled && _btnRT.gameObject.activeSelf;
        // SetActive is called only when the wanted state changes, since this runs every frame from
        // Update.
        if (want != _badgeVisible)
        {
            _badgeVisible = want;
            _gamepadBadge.gameObject.SetActive(want);
        }
    }

    private void Update()
    {
        // Keep the badge in sync even when state transitions bypass Show()
        // (e.g. panel content updates while the button is already visible).
        RefreshGamepadBadge();
    }

    // ---------------------------------------------------------------
    // Pulse animation
    // ---------------------------------------------------------------

    private void StartPulse()
    {
    }

    public void RandomShake(RectTransform buttonRT)
    {
        // Movement parameters
        float moveDistance = 3.0f; // Small movement distance
        // At 3 units over 0.15 seconds with an ease-shake, the motion stays a small, brief jiggle.
        float duration = 0.15f; // Very fast movement

        // Shake along the x axis
        LeanTween.moveX(
            buttonRT.gameObject,
            buttonRT.transform.position.x + moveDistance,
            duration
        ).setEase(LeanTweenType.easeShake)
        .setOnComplete(() =>
        {
            // Wait between 1-2 seconds before next shake
            float delay = Random.Range(1f, 2f);

            // Each shake schedules the next one after a random 1 to 2 seconds. Both tweens ignore
            // time scale, so the shake continues while the game is paused.
            LeanTween.delayedCall(buttonRT.gameObject, delay, () =>
            {
                // Repeat the shake by calling RandomShake recursively
                RandomShake(buttonRT);
            }).setIgnoreTimeScale(true);
        }).setIgnoreTimeScale(true);
    }

    private void StopPulse()
    {
        // Cancels only the tracked tween id. The shake tweens from RandomShake are not tracked
        // here, so this does not stop them.
        if (_pulseTweenId != -1)
        {
            LeanTween.cancel(_pulseTweenId);
            _pulseTweenId = -1;
        }

        // Reset scale to 1
        if (_btnRT != null)
            _btnRT.localScale = Vector3.one;
    }

    // ---------------------------------------------------------------
    // Build
    // ---------------------------------------------------------------

    private void BuildButton()
    {
        // Canvas
        var cvGO = new GameObject("MobileInteractionCanvas");
        cvGO.transform.SetParent(transform);
        _canvas             = cvGO.AddComponent<Canvas>();
        _canvas.renderMode  = RenderMode.ScreenSpaceOverlay;
        // 12 draws above canvases with a lower sorting order; the touch hints use 10.
        _canvas.sortingOrder = 12;   // above touch hints (10)

        var scaler          = cvGO.AddComponent<CanvasScaler>();
        scaler.uiScaleMode  = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);
        scaler.screenMatchMode     = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        // A value of 0 matches width only, so the button scales with screen width against the 1920
        // reference.
        scaler.matchWidthOrHeight  = 0f;

        cvGO.AddComponent<GraphicRaycaster>();

        // -- Button root --
        var btnGO = new GameObject("InteractionBtn");
        btnGO.transform.SetParent(cvGO.transform, false);
        _btnRT = btnGO.AddComponent<RectTransform>();
        _btnRT.anchorMin = new Vector2(0.5f, 0f);
        _btnRT.anchorMax = new Vector2(0.5f, 0f);
        // Anchor and pivot both sit at the bottom centre, so BottomOffset is the gap between the
        // screen edge and the button's lower edge.
        _btnRT.pivot     = new Vector2(0.5f, 0f);
        _btnRT.sizeDelta        = new Vector2(ButtonWidth, ButtonHeight);
        _btnRT.anchoredPosition = new Vector2(0f, BottomOffset);

        _btnImg       = btnGO.AddComponent<Image>();
        _btnImg.color = ButtonColor;

        // Pill = fully rounded ends. Size the rounded-rect sprite's radius to exactly half
        // the button height so both caps are clean half-circles, not a generic chamfer.
        int pillRadius = Mathf.RoundToInt(ButtonHeight / 2f);
        _btnImg.sprite = BuildRoundSprite(pillRadius);
        // Sliced mode keeps the corner radius fixed while the middle stretches to the button size.
        _btnImg.type   = Image.Type.Sliced;

        // -- Label --
        var lblGO = new GameObject("Label");
        lblGO.transform.SetParent(btnGO.transform, false);
        var lblRT = lblGO.AddComponent<RectTransform>();
        lblRT.anchorMin = Vector2.zero;
        lblRT.anchorMax = Vector2.one;
        // Keep clear of both rounded caps.
        lblRT.offsetMin = new Vector2(pillRadius * 0.9f, 6f);
        lblRT.offsetMax = new Vector2(-pillRadius * 0.9f, -6f);

        _btnLbl                       = lblGO.AddComponent<TextMeshProUGUI>();
        _btnLbl.text                  = "";
        _btnLbl.color                 = TextColor;
        _btnLbl.fontStyle             = FontStyles.Bold;
        _btnLbl.alignment             = TextAlignmentOptions.Center;
        _btnLbl.enableWordWrapping    = false;
        _btnLbl.enableAutoSizing      = true;
        _btnLbl.fontSizeMin           = 14f;
        _btnLbl.fontSizeMax           = 28f;
        if (ButtonFont != null) _btnLbl.font = ButtonFont;

        // -- Gamepad context badge --
        // Small "A" glyph pinned to the button's left cap so console users get the prompt
        // "press A to <label>" at a glance. Hidden by default; Show() enables it only when
        // GamepadInput.Enabled is true, so mouse/touch users never see a button glyph here.
        float badgeSize = ButtonHeight * 0.5f;
        var badgeGO = new GameObject("GamepadBadge");
        badgeGO.transform.SetParent(btnGO.transform, false);
        var badgeRT = badgeGO.AddComponent<RectTransform>();
        badgeRT.anchorMin        = new Vector2(0f, 1f);
        badgeRT.anchorMax        = new Vector2(0f, 1f);
        badgeRT.pivot            = new Vector2(0.5f, 0.5f);
        badgeRT.sizeDelta        = new Vector2(badgeSize, badgeSize);
        // Anchored to the top-left corner, the badge is centred inside the left cap. For height 80
        // it is 40 square, centred 30 right and 28 down.
        badgeRT.anchoredPosition = new Vector2(pillRadius * 0.75f, -badgeSize * 0.7f);
        _gamepadBadge            = badgeGO.AddComponent<Image>();
        _gamepadBadge.sprite     = GamepadIconFactory.Get(GamepadIconFactory.Glyph.A);
        _gamepadBadge.raycastTarget = false;
        badgeGO.SetActive(false);

        // -- Button component --
        _btn               = btnGO.AddComponent<Button>();
        _btn.targetGraphic = _btnImg;
        _btn.colors        = new ColorBlock
        {
            normalColor       = Color.white,
            highlightedColor  = new Color(0.94f, 0.94f, 0.94f),
            pressedColor      = new Color(0.80f, 0.80f, 0.80f),
            selectedColor     = Color.white,
            disabledColor     = Color.white,
            colorMultiplier   = 1f,
            fadeDuration      = 0.08f
        };

        // Stays hidden until Show is called, and _built is set only once every reference is
        // assigned.
        btnGO.SetActive(false);
        _built = true;
    }

    private Sprite BuildRoundSprite(int r)
    {
        // The texture is 128 square, so the radius is limited to 0..64. Any taller button gets a
        // 64 radius that the sliced border still scales.
        r = Mathf.Clamp(r, 0, Mathf.Min(128, 128) / 2);
        var tex  = new Texture2D(128, 128, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        var data = new Color32[16384];

        for (int py = 0; py < 128; py++)
        {
            for (int px = 0; px < 128; px++)
            {
                bool inside = IsInside(px, py, 128, 128, r);
                data[py * 128 + px] = inside ? new Color32(255, 255, 255, 255) : new Color32(0, 0, 0, 0);
            }
        }
        tex.SetPixels32(data);
        tex.Apply();
        // The border equals the radius on every side, so only the rounded corners are kept
        // unstretched when sliced.
        return Sprite.Create(tex, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f), 100f, 0,
            SpriteMeshType.FullRect, new Vector4(r, r, r, r));
    }

    private static bool IsInside(int x, int y, int w, int h, int r)
    {
        // Pixels in one of the corner squares are inside only if they lie within r of that
        // corner's circle centre. All other pixels are inside.
        if (x < r && y < r) return Dist(x, y, r, r) <= r;
        if (x > w - r - 1 && y < r) return Dist(x, y, w - r - 1, r) <= r;
        if (x < r && y > h - r - 1) return Dist(x, y, r, h - r - 1) <= r;
        // This branch handles every pixel outside the top-right corner square; only that corner
        // falls through to the circle test below.
        if (x <= w - r - 1 || y <= h - r - 1) return true;
        return Dist(x, y, w - r - 1, h - r - 1) <= r;
    }

    private static float Dist(int x, int y, int cx, int cy)
    {
        return Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
    }
}
