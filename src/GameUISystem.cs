using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Coffee.UIEffects;

/// Singleton UI manager. Builds its canvas, panels and prompts in code.
///
/// API (static):
///   GameUISystem.ShowEnemyPrompt("LogicBomb")
///   GameUISystem.ShowAssetPrompt("CrownJewel")
///   GameUISystem.ShowAssetModal("CrownJewel")
///   GameUISystem.TriggerGameOver()
///   GameUISystem.TriggerWin()
///   GameUISystem.SetDarkMode(bool)
public partial class GameUISystem : MonoBehaviour
{
    // ── Fonts (data-driven; empty slot falls back to the others) ─────────────
    [Header("Fonts")]
    [Tooltip("Used for panel titles, big score numbers, and all bold headings.")]
    public TMP_FontAsset FontHeading;
    [Tooltip("Used for body paragraphs, option labels, and normal-weight values.")]
    public TMP_FontAsset FontBody;
    [Tooltip("Used for eyebrows, tags, captions, progress counters, and small muted labels.")]
    public TMP_FontAsset FontSub;

    enum F { Heading, Body, Sub }
    TMP_FontAsset Font(F role)
    {
        switch (role)
        {
            case F.Heading: return FontHeading != null ? FontHeading : (FontBody != null ? FontBody : FontSub);
            case F.Sub:     return FontSub != null ? FontSub : (FontBody != null ? FontBody : FontHeading);
            default:        return FontBody != null ? FontBody : (FontHeading != null ? FontHeading : FontSub);
        }
    }
    TMP_FontAsset HudFont => FontBody != null ? FontBody : (FontHeading != null ? FontHeading : FontSub);

    // ── Icon Assignments ─────────────────────────────────────────────────────
    [Header("Icons")]
    public UIIcons Icons;

    // ── Theme ─────────────────────────────────────────────────────────────────
    [Header("Theme")]
    public bool DarkMode;

    // ── Blur ─────────────────────────────────────────────────────────────────
    [Header("Blur")]
    [Tooltip("Assign a UI blur/frosted-glass material. Applied to every panel background.")]
    public Material BlurMaterial;

    // ── Mobile (set at runtime by MobileUIOverride) ───────────────────────────
    [Header("Mobile (set by MobileUIOverride — do not edit)")]
    [HideInInspector] public bool    IsMobile;
    [HideInInspector] public float   SheetH;
    [HideInInspector] public RectTransform LeftJoystickRect;
    [HideInInspector] public RectTransform RightJoystickRect;
    public UIEffectPreset Shiny, Shiny2;

    // ── Singleton ─────────────────────────────────────────────────────────────
    public static GameUISystem Instance { get; private set; }

    // ── Theme colours ─────────────────────────────────────────────────────────
    Color T_Bg  => DarkMode ? D_Bg  : L_Bg;
    Color T_Sur => DarkMode ? D_Sur : L_Sur;
    Color T_Rsd => DarkMode ? D_Rsd : L_Rsd;
    Color T_Ttl => DarkMode ? D_Ttl : L_Ttl;
    Color T_Bdy => DarkMode ? D_Bdy : L_Bdy;
    Color T_Lo  => DarkMode ? D_Lo  : L_Lo;
    Color T_Div => DarkMode ? D_Div : L_Div;
    Color T_Act => DarkMode ? D_Act : L_Act;
    Color T_Gst => DarkMode ? D_Gst : L_Gst;

    // ── Shared sprites ────────────────────────────────────────────────────────
    Sprite _round;      // large card corners (CornerTex / CornerR) — backgrounds
    Sprite _circ;       // pill / circle ends — dividers, chips, bar tracks
    Sprite _roundLg;    // over-rounded (CornerR * 3)

    // ── Canvas ────────────────────────────────────────────────────────────────
    Canvas _canvas;

    // ── Pause button ──────────────────────────────────────────────────────────
    Image  _pauseBtnImg, _pauseIconImg;

    // ── Prompt toast queue ───────────────────────────────────────────────────
    //    Stacked vertically; the gamepad Back button dismisses the front card.
    const float ToastGap    = 10f;   // logical px between stacked toasts
    const float ToastMargin = 20f;   // logical px clear of the screen edges
    const int   ToastMax    = 4;     // cap the stack depth
    float _toastHiddenY;

    // ── Sidebar (left floating card) ─────────────────────────────────────────
    RectTransform _sRT;
    Image  _sPanel, _sEdge, _sTileBg, _sTileImg, _sTagBg, _sDivImg, _sCloseImg, _sLearnMoreImg;
    TextMeshProUGUI _sTileIcon, _sTitle, _sTag, _sSec, _sBody, _sCloseLbl, _sLearnMoreLbl;
    bool  _sOpen, _sPaused;   // _sPaused: the sidebar made the pause, so its close resumes play
    float _sShown, _sHidden;
    EInfo _sCurrentInfo;

    // ── LEARN MORE nested card ──
    RectTransform _lmRT;
    Image  _lmPanel;
    TextMeshProUGUI _lmTitle, _lmBody;
    bool _lmOpen;
    const float NestedRecess = 50f;

    // ── QUIZ panel (nested card — question → answers → result) ──
    RectTransform _qzRT;
    Image  _qzPanel;
    TextMeshProUGUI _qzProgress, _qzQuestion;
    Image  _qzActionImg;
    Button _qzActionBtn;
    TextMeshProUGUI _qzActionLbl, _qzFeedbackLbl, _qzRewardLbl;
    bool _qzOpen;
    int  _qzIndex, _qzScore, _qzPicked;
    float _qzOptStartY, _qzOptH, _qzOptGap, _qzCardH;
    float _qzBottomReserve;

    // ── Pause menu ────────────────────────────────────────────────────────────
    RectTransform _pmRT;
    Image  _backdrop, _pmPanel, _pmTopDivImg;
    TextMeshProUGUI _pmTitleLbl;
    bool  _pmOpen;
    bool  _pmWasPaused;
    bool  _reopenDomeOnSidebarClose;   // pause menu left up for the dome (set by TogglePause/ClosePause): closing the intel sidebar reopens the dome instead of resuming
    float _pmShown, _pmHidden;

    bool _muted = false;
    TextMeshProUGUI _muteLbl, _darkModeLbl;
    Image  _muteIconBg, _muteIconImg, _darkModeIconBg, _darkModeIconImg;
    TextMeshProUGUI _muteIconLbl, _darkModeIconLbl;

    // ── Instructions panel ───────────────────────────────────────────────────
    RectTransform _instrRT;
    Image  _instrPanel, _instrDivImg;
    TextMeshProUGUI _instrTitleLbl;
    bool  _instrOpen;
    float _instrShown, _instrHidden;

    // ── Quit confirm ──────────────────────────────────────────────────────────
    RectTransform _quitRT;
    CanvasGroup _quitCG;
    Image  _quitCardBg, _quitOverlayImg;
    bool _quitOpen;

    // ── Dome ──────────────────────────────────────────────────────────────────
    RectTransform _domeRT;
    Transform     _domeList;
    Image  _domePanel, _domeDivImg;
    TextMeshProUGUI _domeTitleLbl;
    bool  _domeOpen, _domeWasPaused;
    float _domeShown, _domeHidden;

    // ── Game Over ─────────────────────────────────────────────────────────────
    RectTransform _goRT;
    bool _goShown;
    Image  _goOverlayImg, _goCardImg;
    Image  _goTileBg, _goTileImg, _goDivImg;
    Image  _goBtnImg;
    TextMeshProUGUI _goTileIcon, _goHeadLbl, _goSubLbl, _goBtnLbl, _goScoreEyeLbl, _goScoreLbl;
    Image  _goFeedbackBtnImg;
    TextMeshProUGUI _goFeedbackLbl;

    // ── Win screen ─────────────────────────────────────────────────────────────
    RectTransform _winRT;
    bool  _winShown;
    Image  _winOverlayImg, _winCardImg;
    Image  _winScoreBar;
    Image  _winReplayBtnImg;
    Image  _winHdrDivImg, _winBdImg;
    TextMeshProUGUI _winTitleLbl, _winSubLbl, _winBigScoreLbl, _winStarCountLbl, _winScoreEyeLbl;
    TextMeshProUGUI _winScoreTimeLbl, _winScoreHealthLbl, _winScoreTotalLbl;
    TextMeshProUGUI _winBdTimeVal, _winBdTowerHealthVal, _winBdPlayerHealthVal, _winBdEyeLbl, _winBarLbl;
    TextMeshProUGUI _winScoreTimeVal, _winScoreTowerHealthVal, _winScorePlayerHealthVal, _winScoreTotalVal;
    // ── Score breakdown popup ──
    RectTransform _winBreakdownRT;
    CanvasGroup   _winBreakdownCG;
    TextMeshProUGUI _winTimeDisplayLbl;
    float _playStartTime;
    Image  _winFeedbackBtnImg;
    TextMeshProUGUI _winFeedbackLbl;

    // ── Feedback form (scrollable overlay) ──
    RectTransform _fbRT;
    CanvasGroup _fbCG;
    RectTransform _fbCardRT;
    ScrollRect _fbScroll;
    float _fbCardBaseH;
    GameObject _fbLastSel;
    RectTransform _fbArrowsRT;
    Image  _fbArrowUpImg, _fbArrowDownImg;
    TextMeshProUGUI _fbArrowUpLbl, _fbArrowDownLbl;

    Image  _fbOverlayImg, _fbCardBg;
    Image  _fbSubmitBtnImg;
    TextMeshProUGUI _fbSubmitLbl, _fbStatusLbl;
    TMP_InputField _fbUsernameField, _fbEmailField;
    TMP_InputField _fbFrustrationField, _fbSuggestedField, _fbBugsField, _fbGeneralField;
    bool _fbOpen;
    int _fbScore;
    Image[][] _fbRatingDots;
    Image[] _fbGenderPills, _fbAgePills, _fbFreqPills;
    TextMeshProUGUI[] _fbGenderLbls, _fbAgeLbls, _fbFreqLbls;

    // ── Asset modal ──
    Image  _amBackdrop, _amCard, _amCardBd, _amPillBg, _amIconImg, _amDivImg, _amBtnImg, _amXBgImg;
    TextMeshProUGUI _amIcon, _amTitle, _amBody, _amBodyRow2, _amBtnLbl, _amXLbl, _amEye, _amEyebrow, _amTagLbl;
    Image  _amTagBg, _amAccentWash;
    bool _amOpen;
    RectTransform _amCardRT, _amCardBdRT, _amBtnRT, _amBodyRT;

    // ── Game Over layout ──────────────────────────────────────────────────────
    RectTransform _goCardRT, _goBtnRT, _goFbRT, _goLbRT;
    Image _goLbImg;
    TextMeshProUGUI _goLbLbl;

    // ── Onboarding ────────────────────────────────────────────────────────────
    // Tutorial copy in use; UseMobileOnboardingPrompts switches it to the mobile set.
    ObPrompt[] _activePrompts;
    static bool _obSessionDone;                     // true once onboarding has run/finished this game session
    // One-shot gate for the weapon-switch tip; reset on scene load.
    static bool _obWeaponSwitchShown;
    RectTransform _obRT;
    CanvasGroup   _obCG;
    Image   _obCardBg, _obKeyBg;
    TextMeshProUGUI _obKeyLbl, _obMsgLbl, _obStepLbl;
    Image   _obGamepadBadge;                       // gamepad glyph on the step prompt
    GamepadIconFactory.Glyph? _obCurrentGlyph;     // glyph shown on the badge; null hides it
    bool    _obBadgeVisible;                       // so RefreshGamepadBadge toggles visibility only on change
    RectTransform _obFwRT;
    CanvasGroup   _obFwCG;
    Image   _obFwCardBg, _obFwAccentBar;
    TextMeshProUGUI _obFwIconLbl, _obFwHeadLbl, _obFwSubLbl;
    bool      _obActive   = false;
    Transform _obTarget   = null;
    RectTransform _obSnapRect = null;

    // ── Static API ────────────────────────────────────────────────────────────
    public static void ShowEnemyPrompt(string k) => Instance?.ShowPromptInternal(k, Kind.Enemy);
    public static void ShowAssetPrompt(string k) => Instance?.ShowPromptInternal(k, Kind.Asset);
    public static void ShowAssetModal(string k)  => Instance?.DoShowAssetModal(k);

    public bool IsAssetModalOpen => _amOpen;

    /// Gamepad confirm closes the asset modal when it is open.
    public bool TryGamepadConfirm()
    {
        if (_amOpen) { CloseAssetModal(); return true; }
        return false;
    }

    public static void TriggerGameOver() => Instance?.DoGameOver();
    public static void TriggerWin()      => Instance?.DoWin();

    internal void ShowGameOverVisual() => DoGameOver();

    public static void SetDarkMode(bool d)
    {
        if (Instance == null) return;
        Instance.DarkMode = d;
        Instance.ApplyAllThemes();
    }

    // Placeholder intel for keys missing from the database.
    EInfo Fallback(string key, Kind kind)
    {
        bool enemy = kind == Kind.Enemy;
        return new EInfo
        {
            Title      = key,
            Eyebrow    = enemy ? "Threat Detected" : "Asset Acquired",
            Tag        = enemy ? "UNKNOWN CLASS" : "UNKNOWN ASSET",
            Icon       = enemy ? "⚠\uFE0F" : "📦",
            IconSprite = enemy ? Icons?.UnknownEntity : Icons?.UnknownAsset,
            SecHdr     = "Intel Brief",
            Body       = "No detailed intelligence available for this entity.",
            Accent     = enemy ? A_Red : A_Blue,
            Dim        = enemy ? A_RedD : A_BlueD,
        };
    }

    static string GlyphLabel(GamepadIconFactory.Glyph g)
    {
        switch (g)
        {
            case GamepadIconFactory.Glyph.A:          return "A";
            case GamepadIconFactory.Glyph.B:          return "B";
            case GamepadIconFactory.Glyph.X:          return "X";
            case GamepadIconFactory.Glyph.Y:          return "Y";
            case GamepadIconFactory.Glyph.LB:         return "LB";
            case GamepadIconFactory.Glyph.RB:         return "RB";
            case GamepadIconFactory.Glyph.LT:         return "LT";
            case GamepadIconFactory.Glyph.RT:         return "RT";
            case GamepadIconFactory.Glyph.Start:      return "START";
            case GamepadIconFactory.Glyph.Back:       return "BACK";
            case GamepadIconFactory.Glyph.DPadUp:     return "D-PAD";
            case GamepadIconFactory.Glyph.DPadDown:   return "D-PAD";
            case GamepadIconFactory.Glyph.LeftStick:  return "L STICK";
            case GamepadIconFactory.Glyph.RightStick: return "R STICK";
            default:                                  return "?";
        }
    }

    public void UseMobileOnboardingPrompts()
    {
        _activePrompts = _obPromptsMobile;
    }

    void Awake()
    {
        // Only one instance may own the UI.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        // Reset panels and cancel running tweens whenever a scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
        if (!IsMobile) MobileScale = 1f;
        if (_activePrompts == null) _activePrompts = _obPrompts;   // fall back to the desktop tutorial copy
        if (Icons != null)
        {
            _db["LogicBomb"].IconSprite = Icons.LogicBomb;
            _db["Drone"].IconSprite = Icons.Drone;
            _db["Trojan"].IconSprite = Icons.Trojan;
            _db["SecretVault"].IconSprite = Icons.SecretVault;
            _db["PIIDataDrive"].IconSprite = Icons.PIIDataDrive;
            _db["CrownJewel"].IconSprite = Icons.CrownJewel;
            _db["AncientScrolls"].IconSprite = Icons.AncientScrolls;
            _db["TrustworthyMap"].IconSprite = Icons.TrustworthyMap;
            _db["Crown"].IconSprite = Icons.Crown;
            _db["AssetArmorModeler"].IconSprite = Icons.AssetArmorModeler;
            _db["RoyalCommunicationDevice"].IconSprite = Icons.RoyalCommunicationDevice;
            _db["DigitalWand"].IconSprite = Icons.DigitalWand;
            _db["NetworkRouter"].IconSprite = Icons.NetworkRouter;
            _db["Virus"].IconSprite = Icons.Virus;
            _db["Confidentiality"].IconSprite = Icons.ConfidentialityConcept;
            _db["Authentication"].IconSprite = Icons.Authentication;
            _db["Encryption"].IconSprite = Icons.Encryption;
            _db["Integrity"].IconSprite = Icons.IntegrityConcept;
            _db["Availability"].IconSprite = Icons.AvailabilityConcept;
        }
        _round   = MkRound(CornerTex, CornerTex, CornerR);        // large card corners
        _circ    = MkRound(64, 64, 32);                           // pill ends / circles
        _roundLg = MkRound(CornerTex, CornerTex, CornerR * 3);    // over-rounded
        BuildCanvas();
        BuildSidebar();
        BuildPauseBtn();
        BuildPauseMenu();
        BuildDome();
        BuildGameOver();
        BuildWinScreen();
        BuildAssetModal();
        BuildFeedbackForm();
        BuildLearnMorePanel();
        BuildQuizPanel();
        InitExtendedContent();
        BuildOnboarding();
        BuildQuitConfirm();
        _playStartTime = Time.realtimeSinceStartup;
        SeedBeginnerIntel();
        ApplyAllThemes();
        StartCoroutine(StartOnboardingNextFrame());
    }

    // Onboarding starts the frame after Start() so that other objects'
    // Start() calls have all run first.
    IEnumerator StartOnboardingNextFrame()
    {
        yield return null;
        if (!OnboardingOnce || !_obSessionDone) StartCoroutine(RunOnboarding());
        // The tip is placed once over the player, so it also waits for the camera to come to the player (after a
        // restart no tutorial runs first); its card waits for the tutorial above to finish.
        var player = GameObject.FindGameObjectWithTag("Player");
        yield return new WaitUntil(() => Camera.main == null || player == null ||
            Vector2.Distance(Camera.main.WorldToScreenPoint(player.transform.position),
                             new Vector2(Screen.width, Screen.height) * 0.5f) < Screen.height * 0.02f);
        ShowWeaponSwitchTip();
    }

    /// Applies the given line spacing to the main body texts.
    public void ApplyMobileLineSpacing(float lineSpacing)
    {
        // The body text of the tutorial card, the asset modal, the intel
        // sidebar, and the learn-more card.
        foreach (TextMeshProUGUI t in new[] { _obMsgLbl, _amBody, _sBody, _lmBody })
            if (t != null) t.lineSpacing = lineSpacing;
    }

    void Update()
    {
        if (GamepadInput.PauseDown()) TogglePause();
        if (GamepadInput.BackDown() && _toasts.Count > 0) OnToastTap(_toasts[0]);
        UpdateOnboardingPosition();
        RefreshGamepadBadge();
        RefreshToastGamepadBadges();
        if (_fbOpen) FbUpdateScrollArrows();
        if (_fbOpen && IsMobile) FbTrackKeyboard();
    }

    // Shows the onboarding gamepad badge only while a pad is in use and the prompt is visible.
    void RefreshGamepadBadge()
    {
        if (_obGamepadBadge == null) return;
        bool show = GamepadInput.Enabled && _obCurrentGlyph.HasValue
                    && _obRT != null && _obRT.gameObject.activeInHierarchy
                    && _obCG != null && _obCG.alpha > 0.01f;
        if (show != _obBadgeVisible)
        {
            _obBadgeVisible = show;
            _obGamepadBadge.transform.parent.gameObject.SetActive(show);
        }
        if (show) _obGamepadBadge.sprite = GamepadIconFactory.Get(_obCurrentGlyph.Value);
    }

    // Only the front toast carries the gamepad badge; its hint text follows the input mode.
    void RefreshToastGamepadBadges()
    {
        if (_toasts == null || _toasts.Count == 0) return;
        for (int i = 0; i < _toasts.Count; i++)
        {
            ToastCard card = _toasts[i];
            if (card.GamepadBadge == null) continue;
            bool show = GamepadInput.Enabled && i == 0;
            GameObject badgeGo = card.GamepadBadge.transform.parent.gameObject;
            if (badgeGo.activeSelf != show) badgeGo.SetActive(show);
            if (card.Hint != null) card.Hint.text = show ? "Back to read" : "Tap for intel";
        }
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (Instance == this) Instance = null;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (_domeRT   != null) LeanTween.cancel(_domeRT.gameObject);
        if (_sRT      != null) LeanTween.cancel(_sRT.gameObject);
        if (_lmRT     != null) LeanTween.cancel(_lmRT.gameObject);
        if (_qzRT     != null) LeanTween.cancel(_qzRT.gameObject);
        if (_pmRT     != null) LeanTween.cancel(_pmRT.gameObject);
        if (_instrRT  != null) LeanTween.cancel(_instrRT.gameObject);
        if (_goRT     != null) LeanTween.cancel(_goRT.gameObject);
        if (_backdrop != null) LeanTween.cancel(_backdrop.gameObject);

        _fbOpen = false;
        if (_fbRT != null) _fbRT.gameObject.SetActive(false);
        _goShown = false;
        if (_goRT != null) _goRT.gameObject.SetActive(false);
        _winShown = false;
        if (_winRT != null) _winRT.gameObject.SetActive(false);
        _playStartTime = Time.realtimeSinceStartup;

        foreach (ToastCard c in _toasts)
            if (c.RT != null) Destroy(c.RT.gameObject);
        _toasts.Clear();
        _answeredQuestions.Clear();
        SeedBeginnerIntel();

        _sOpen = _sPaused = false;
        if (_sRT != null) _sRT.gameObject.SetActive(false);
        _lmOpen = false;
        if (_lmRT != null) _lmRT.gameObject.SetActive(false);
        _qzOpen = false;
        if (_qzRT != null) _qzRT.gameObject.SetActive(false);
        _domeOpen = false;
        _domeWasPaused = false;
        if (_domeRT != null) _domeRT.gameObject.SetActive(false);
        _pmOpen = false;
        _pmWasPaused = false;
        if (_pmRT != null) _pmRT.gameObject.SetActive(false);
        _amOpen = false;
        if (_amCard != null) _amCard.rectTransform.gameObject.SetActive(false);
        if (_amCardBd != null) _amCardBd.rectTransform.gameObject.SetActive(false);
        if (_amBackdrop != null) _amBackdrop.gameObject.SetActive(false);
        if (_backdrop != null) _backdrop.gameObject.SetActive(false);
        _obActive = false;
        if (_obRT != null) _obRT.gameObject.SetActive(false);
        if (_obFwRT != null) _obFwRT.gameObject.SetActive(false);
        _obWeaponSwitchShown = false;
        _instrOpen = false;
        if (_instrRT != null) _instrRT.gameObject.SetActive(false);
        _quitOpen = false;
        if (_quitRT != null) _quitRT.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }

    void SeedBeginnerIntel()
    {
        _seen.Clear();
        foreach (string id in BeginnerIntel) _seen.Add(id);
    }

    // ── Theme swap (light ↔ dark) ─────────────────────────────────────────────
    void ApplyAllThemes()
    {
        ApplyPromptTheme();   ApplySidebarTheme();  ApplyPauseTheme();
        ApplyDomeTheme();     ApplyGoTheme();       ApplyWinTheme();     ApplyModalTheme();
    }

    void ApplyPromptTheme()
    {
        foreach (ToastCard c in _toasts)
        {
            if (c.Bg != null)
                // Mobile: use the same white surface as the modal card and sidebar
                c.Bg.color = IsMobile ? L_Sur : T_Bg;
            if (c.Title != null) c.Title.color = T_Ttl;
            if (c.Eyebrow != null) c.Eyebrow.color = c.Info != null ? c.Info.Accent : T_Ttl;
        }
    }

    // Light theme darkens the accent colour; dark theme keeps it as-is.
    Color AccentOnLight(Color c)
    {
        if (!DarkMode) return new Color(c.r * 0.580f, c.g * 0.580f, c.b * 0.580f, c.a);
        return c;
    }
}
