using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Software gamepad cursor (a soft ring) drawn on a screen-space overlay canvas.
///
/// - Steers with the left stick / D-pad; clicks with A at its position by
///   raycasting through the EventSystem the same way a mouse pointer does.
/// - Clicking an input field selects + focuses it.
/// - Clicking a button or toggle, or empty space, releases any focused input field.
/// - Hides while the asset modal is open.
/// </summary>
public class GamepadCursor : MonoBehaviour
{
    /// <summary>
    /// Only one instance survives. A later duplicate destroys its whole GameObject in Awake.
    /// </summary>
    public static GamepadCursor Instance { get; private set; }

    [Header("Cursor Movement")]
    [Tooltip("Cursor travel speed in screen pixels per second (at 1080p).")]
    public float CursorSpeed = 1400f;

    [Tooltip("Extra speed multiplier while the D-pad is held.")]
    public float DPadSpeedScale = 0.75f;

    [Header("Cursor Appearance")]
    [Tooltip("Cursor diameter in pixels (at 1080p — scales with screen height).")]
    public float CursorSize = 34f;
    public Color CursorFill = new Color(1f, 1f, 1f, 0.95f);
    public Color CursorRing = new Color(0.05f, 0.07f, 0.10f, 0.9f);

    [Header("Behaviour")]
    [Tooltip("Clear EventSystem selection every frame. This is what stops the A " +
             "button from triggering Unity's built-in Submit on the pause button. " +
             "Leave ON unless you deliberately want stick-based menu navigation instead.")]
    public bool SuppressEventSystemSubmit = true;

    [Tooltip("Hide the cursor while the asset modal is open — A continues instantly there, " +
             "so a pointer would just be noise.")]
    public bool HideOnAssetModal = true;

    // ---- internals ----
    Canvas _canvas;
    RectTransform _cursorRT;
    Image _fillImg;
    Image _ringImg;
    Vector2 _pos;
    bool _built;
    bool _wasVisible;
    static Sprite _dotSprite;
    /// <summary>
    /// Reused across clicks so no list is allocated per raycast; it is cleared before each one.
    /// </summary>
    static readonly List<RaycastResult> _hits = new List<RaycastResult>();

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    void Start()
    {
        EnsureEventSystem();
        Build();
        _pos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    void Build()
    {
        var cgo = new GameObject("GamepadCursorCanvas");
        cgo.transform.SetParent(transform, false);
        _canvas = cgo.AddComponent<Canvas>();
        _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // sortingOrder can go no higher than 32767.
        _canvas.sortingOrder = 32760; // draw above the other UI canvases

        // non-raycastable: clicks must still reach the real menu buttons underneath.
        var gr = cgo.AddComponent<GraphicRaycaster>();
        gr.enabled = false;

        // Shared by all instances and built only once, since the texture is filled pixel by pixel.
        if (_dotSprite == null) _dotSprite = MakeReticle(96);

        // a center-pivoted dot that scales with the screen, with a darker ring around a white core
        var ringGo = new GameObject("Ring"); ringGo.transform.SetParent(cgo.transform, false);
        _ringImg = ringGo.AddComponent<Image>();
        _ringImg.sprite = _dotSprite; _ringImg.color = CursorRing; _ringImg.raycastTarget = false;
        var ringRT = _ringImg.rectTransform;
        // With both anchors at the bottom-left corner, anchoredPosition uses the same screen
        // pixels as _pos and the pointer raycast.
        ringRT.anchorMin = ringRT.anchorMax = Vector2.zero;
        ringRT.pivot = new Vector2(0.5f, 0.5f);

        var fillGo = new GameObject("Fill"); fillGo.transform.SetParent(ringGo.transform, false);
        _fillImg = fillGo.AddComponent<Image>();
        _fillImg.sprite = _dotSprite; _fillImg.color = CursorFill; _fillImg.raycastTarget = false;
        var fillRT = _fillImg.rectTransform;
        fillRT.anchorMin = Vector2.zero; fillRT.anchorMax = Vector2.one;
        // The 6 px inset does not scale, so the dark ring is always 6 px wide. At 1080p a 34 px
        // ring holds a 22 px fill; at 540 px high a 17 px ring holds a 5 px fill.
        fillRT.offsetMin = new Vector2(6f, 6f); fillRT.offsetMax = new Vector2(-6f, -6f);

        _cursorRT = ringRT;
        _cursorRT.gameObject.SetActive(false);
        _built = true;
    }

    // Creates an EventSystem with a standalone input module if the scene has none,
    // so the pointer raycasts in ClickAtCursor have something to run through.
    void EnsureEventSystem()
    {
        if (EventSystem.current != null) return;
        var go = new GameObject("EventSystem");
        go.AddComponent<EventSystem>();
        go.AddComponent<StandaloneInputModule>();
    }

    void Update()
    {
        // Clear any non-input-field selection so A never triggers the
        // EventSystem's built-in Submit on a highlighted button.
        if (SuppressEventSystemSubmit && EventSystem.current != null)
        {
            var sel = EventSystem.current.currentSelectedGameObject;
            // Input fields keep their selection so typing can continue. Every other selection is
            // cleared here, so an input field is the only thing ClearFocusedField ever has to
            // release.
            if (sel != null && sel.GetComponent<TMP_InputField>() == null)
                EventSystem.current.SetSelectedGameObject(null);
        }

        if (!_built) return;

        // cursor visibility
        bool vis = GamepadInput.Enabled && GamepadInput.UIBlocking &&
                   !(HideOnAssetModal && AssetModalOpen());
        if (vis != _wasVisible)
        {
            _wasVisible = vis;
            _cursorRT.gameObject.SetActive(vis);
            // The cursor is recentered each time it reappears instead of resuming where it was
            // hidden.
            if (vis) { _pos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f); Draw(); }
        }

        // A-click: consumed here, so the cursor does not also move on that frame.
        if (GamepadInput.Enabled && GamepadInput.UIBlocking && GamepadInput.InteractDownRaw())
        {
            // an open modal's confirm action takes precedence over the cursor
            if (GameUISystem.Instance != null && GameUISystem.Instance.TryGamepadConfirm()) return;
            // otherwise A follows the on-screen pointer
            if (vis) ClickAtCursor();
            return;
        }
        if (!vis) return;

        Move();
        Draw();
    }

    void Move()
    {
        Vector2 s = GamepadInput.LeftStick();
        Vector2 d = GamepadInput.DPad();
        // The D-pad counts only past half deflection and on its own gives 0.75 of full speed. A
        // diagonal press goes over length 1 and is normalized back to full speed.
        if (d.sqrMagnitude > 0.25f) s += d * DPadSpeedScale;
        // Normalizing only above length 1 keeps partial stick tilt analog while capping the
        // combined input.
        if (s.sqrMagnitude > 1f) s.Normalize();
        // scale speed with screen height so feel matches across resolutions,
        // but never below 0.5 of nominal so small windows don't feel stuck
        float resScale = Mathf.Max(0.5f, Screen.height / 1080f);
        // Unscaled time keeps the cursor moving while timeScale is 0. At 720p, full tilt gives
        // 1400 × 0.667 ≈ 933 px/s; any screen under 540 px high gets the 700 px/s floor.
        _pos += s * CursorSpeed * resScale * Time.unscaledDeltaTime;
        _pos.x = Mathf.Clamp(_pos.x, 0f, Screen.width);
        _pos.y = Mathf.Clamp(_pos.y, 0f, Screen.height);
    }

    void Draw()
    {
        float resScale = Mathf.Max(0.5f, Screen.height / 1080f);
        float px = CursorSize * resScale;
        _cursorRT.sizeDelta = new Vector2(px, px);
        _cursorRT.anchoredPosition = _pos;
        // Colours are reapplied every frame so inspector edits show up while the game runs.
        _ringImg.color = CursorRing;
        _fillImg.color = CursorFill;
    }

    /// <summary>Mouse equivalent: raycast at the cursor position and "click" the
    /// top game object — input field first (focus), then button, then toggle.</summary>
    void ClickAtCursor()
    {
        if (EventSystem.current == null) return;
        var ped = new PointerEventData(EventSystem.current) { position = _pos };
        _hits.Clear();
        // RaycastAll sorts its hits, so index 0 is the topmost graphic.
        EventSystem.current.RaycastAll(ped, _hits);
        if (_hits.Count == 0) { ClearFocusedField(); return; }

        GameObject target = _hits[0].gameObject;

        // GetComponentInParent lets a hit on a child, such as a label or text area, resolve to the
        // control that owns it.
        var input = target.GetComponentInParent<TMP_InputField>();
        if (input != null && input.interactable && input.isActiveAndEnabled)
        {
            input.Select();
            input.ActivateInputField();
            return;
        }

        var btn = target.GetComponentInParent<Button>();
        if (btn != null && btn.interactable && btn.isActiveAndEnabled)
        {
            ClearFocusedField(); // release any focused field before clicking
            // Invoking onClick runs the listeners directly; no pressed transition or pointer
            // events occur.
            btn.onClick.Invoke();
            return;
        }

        var tog = target.GetComponentInParent<Toggle>();
        if (tog != null && tog.interactable && tog.isActiveAndEnabled)
        {
            ClearFocusedField();
            // Setting isOn fires onValueChanged, just as a real click would.
            tog.isOn = !tog.isOn;
            return;
        }

        // A over empty space: release any focused input field.
        ClearFocusedField();
    }

    void ClearFocusedField()
    {
        var es = EventSystem.current;
        if (es == null || es.currentSelectedGameObject == null) return;
        var f = es.currentSelectedGameObject.GetComponent<TMP_InputField>();
        if (f == null) return;
        f.DeactivateInputField();
        es.SetSelectedGameObject(null); // fine AFTER focus is already gone
    }

    bool AssetModalOpen()
    {
        var gs = GameUISystem.Instance;
        return gs != null && gs.IsAssetModalOpen;
    }

    // ---------------------------------------------------------------
    // a soft-edged round dot, generated once at runtime
    // ---------------------------------------------------------------
    static Sprite MakeReticle(int size)
    {
        var tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.filterMode = FilterMode.Bilinear;
        // For size 96 the centre and radius are both 47.5. Pixels within 46 of the centre are
        // opaque and fade to transparent at 47.5, so the corners stay clear.
        float c = (size - 1) * 0.5f;
        float r = c;
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                float dx = x - c, dy = y - c;
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                float alpha = Mathf.Clamp01((r - d) / 1.5f); // soft 1.5px AA at the edge
                tex.SetPixel(x, y, new Color(1f, 1f, 1f, alpha));
            }
        tex.Apply();
        return Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
    }
}
