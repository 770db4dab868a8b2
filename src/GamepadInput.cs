using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opt-in Xbox (360/XInput) controller support that MAPS onto the game's existing input — it does
/// NOT replace mouse/keyboard/touch.
///
///   Left stick     → Horizontal/Vertical axes                 (movement)
///   Right stick    → RightStickHorizontal/RightStickVertical  → AIM cannons / look
///   RT             → RightTrigger axis                        → fire tether
///   A              → KeyCode.JoystickButton0 (interact / submit)
///   B              → KeyCode.JoystickButton1
///   X / Y          → JoystickButton2 / JoystickButton3
///   LB / RB        → JoystickButton4 / JoystickButton5
///   Back/View      → JoystickButton6 (close / back)
///   Start/Menu     → JoystickButton7 (pause)
///   D-pad up/down  → DPadVertical axis               → (e.g. camera zoom)
///
/// Button mapping via KeyCode.JoystickButtonN: A=JoystickButton0(330), B=JoystickButton1(331), X=JoystickButton2(332),
/// Y=JoystickButton3(333), LB=JoystickButton4(334), RB=JoystickButton5(335), Back=JoystickButton6(336), Start=JoystickButton7(337).
///
/// SETUP (Edit > Project Settings > Input Manager, Axes section). These axes must be defined:
///   - "RightStickHorizontal"
///   - "RightStickVertical"
///   - "RightTrigger"         ← fire tether
///   - "DPadHorizontal"       ← d-pad left/right
///   - "DPadVertical"         ← d-pad up/down
///
/// USAGE: reference <see cref="Connected"/> / the helper methods from any gameplay script. Because
/// <see cref="GamepadInput"/> is a static utility (no Update/MonoBehaviour), it never adds an extra
/// frame of polling — it just reads Input.GetAxis/GetKeyDown like the rest of the game.
/// </summary>
public static class GamepadInput {
    // To use a button in your code:  if (GamepadInput.Down(KeyCode.JoystickButton2)) …
    public const KeyCode A     = KeyCode.JoystickButton0;   // 330
    public const KeyCode B     = KeyCode.JoystickButton1;   // 331
    public const KeyCode X     = KeyCode.JoystickButton2;   // 332
    public const KeyCode Y     = KeyCode.JoystickButton3;   // 333
    public const KeyCode LB    = KeyCode.JoystickButton4;   // 334
    public const KeyCode RB    = KeyCode.JoystickButton5;   // 335
    public const KeyCode Back  = KeyCode.JoystickButton6;   // 336
    public const KeyCode Start = KeyCode.JoystickButton7;   // 337

    // ── Analog axis names (right stick, triggers, d-pad) ──
    public const string RightStickXAxis = "RightStickHorizontal";
    public const string RightStickYAxis = "RightStickVertical";
    public const string RightTriggerAxis = "RightTrigger";
    public const string DPadXAxis = "DPadHorizontal";
    public const string DPadYAxis = "DPadVertical";

    /// Half-width of the center deadzone for the right stick + left stick (0.2 default), read off the
    /// raw axis values. The D-pad needs no deadzone.
    public static float StickDeadzone = 0.2f;

    /// The minimum trigger pull to count as "fire held".
    public static float TriggerThreshold = 0.3f;

    // ── Cached raw-axis existence check ─────────────────────────────────────────
    // Input.GetAxisRaw throws when an axis is not defined in the Input Manager, so each axis is
    // checked once; undefined axes use the fallback from then on.
    private static readonly Dictionary<string, bool> _axisOk = new Dictionary<string, bool>();

    /// Raw value of the named axis, or the fallback value if the axis is not defined.
    public static float Axis(string name) {
        // Once an axis is known to exist, it is read directly without the try block.
        if (_axisOk.TryGetValue(name, out var ok)) return ok ? Input.GetAxisRaw(name) : FallbackAxis(name);
        try {
            var v = Input.GetAxisRaw(name);
            _axisOk[name] = true;
            return v;
        } catch {
            // The axis is marked missing before logging, so the warning appears only once per axis
            // name.
            _axisOk[name] = false;
            Debug.LogWarning($"[GamepadInput] Axis '{name}' is NOT defined in the Input Manager — right-stick aiming, RT firing, or D-pad zoom will do nothing until you add it. Edit > Project Settings > Input Manager. See the axis table in GamepadInput.cs header.");
            return FallbackAxis(name);
        }
    }

    /// <summary>
    /// A name ending in the Android suffix falls back to the same axis without it (for example
    /// "RightTriggerAndroid" reads "RightTrigger"), and the result goes through the same cache.
    /// Each step shortens the name, so the recursion ends. Other undefined axes read as 0.
    /// </summary>
    static float FallbackAxis(string name) => name.EndsWith(AndroidSuffix) ? Axis(name.Substring(0, name.Length - AndroidSuffix.Length)) : 0f;

    static readonly KeyCode[] BackCandidates = BuildBackCandidates();
    static KeyCode[] BuildBackCandidates() => new KeyCode[]{ KeyCode.JoystickButton6, KeyCode.JoystickButton8 };

    // ── Connection ──────────────────────────────────────────────────────────────

    /// True when a controller is present. Checks GetJoystickNames at most once per second
    /// (catches hotplug). Cheap — call freely.
    static bool _connected;
    static float _nextConnCheck;
    const string AndroidSuffix = "Android";

    public static bool Connected {
        get {
            // Uses unscaled time so hotplug checks keep running while timeScale is 0 during pause.
            if (Time.unscaledTime >= _nextConnCheck) {
                _nextConnCheck = Time.unscaledTime + 1f;
                // Reset before scanning so an unplugged pad reads as disconnected once the next
                // check runs.
                _connected = false;
                foreach (var n in Input.GetJoystickNames()) {
                    if (string.IsNullOrEmpty(n)) continue;  // "" slots are unpopulated, not a device
                    _connected = true; break;
                }
            }
            return _connected;
        }
    }

    /// Master switch — when false the input helpers return zero/false as if no pad is attached.
    public static bool Allow = true;
    /// <summary>
    /// Allow is tested first, so Connected is not polled while the switch is off.
    /// </summary>
    public static bool Enabled => Allow && Connected;

    // ── Queries (all return safe zeros when no pad is attached) ──────────────────

    public static bool Down(KeyCode k)    => Enabled && Input.GetKeyDown(k);   // one-shot this frame
    public static bool Held(KeyCode k)    => Enabled && Input.GetKey(k);       // held down
    public static Vector2 LeftStick() {                      // Horizontal/Vertical axes (default, safe)
        if (!Enabled) return Vector2.zero;
        var v = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        // The deadzone is radial on the squared length. For example, (0.1, 0.15) gives 0.0325,
        // below 0.04, so it returns zero. (0.15, 0.15) gives 0.045 and is returned unscaled.
        return v.sqrMagnitude < StickDeadzone * StickDeadzone ? Vector2.zero : v;
    }
    public static Vector2 RightStick() {                   // right stick — the aim axis
        if (!Enabled) return Vector2.zero;
        var v = new Vector2(Axis(RightStickXAxis), Axis(RightStickYAxis));
        return v.sqrMagnitude < StickDeadzone * StickDeadzone ? Vector2.zero : v;
    }
    public static float DPadVertical() => Enabled ? Axis(DPadYAxis) : 0f;
    public static float DPadHorizontal() => Enabled ? Axis(DPadXAxis) : 0f;
    public static Vector2 DPad() => new Vector2(DPadHorizontal(), DPadVertical());
    /// <summary>
    /// The threshold is below 0.01, not exactly 0, so near-frozen time scales also count as
    /// blocking.
    /// </summary>
    public static bool UIBlocking => Time.timeScale < 0.01f; // pause modal etc. — gate world-editing actions on this
    /// <summary>
    /// Abs makes a trigger axis that reads negative count the same as a positive one, so -0.5
    /// becomes 0.5.
    /// </summary>
    public static float RightTrigger() => Enabled ? Mathf.Abs(Axis(RightTriggerAxis)) : 0f; // RT is an axis
    /// <summary>
    /// This stays false without a pad only while TriggerThreshold is above zero, since RightTrigger
    /// returns 0 then.
    /// </summary>
    public static bool FireHeld() => RightTrigger() >= TriggerThreshold;

    /// A/Submit raw = Button0(330) (for menus); suppressed while a modal is up (timeScale≈0).
    public static bool InteractDown() => Down(KeyCode.JoystickButton0) && !UIBlocking;
    /// <summary>
    /// Ignores UIBlocking, so it still fires while paused. It is still gated by Enabled.
    /// </summary>
    public static bool InteractDownRaw() => Down(KeyCode.JoystickButton0);   // always respond (menus)
    /// Start/Menu (Button7) = pause/resume.
    public static bool PauseDown() => Down(KeyCode.JoystickButton7);
    /// Back/View → JoystickButton6 (336), with JoystickButton8 (338) as a fallback.
    public static bool BackDown() {
        if (!Enabled) return false;
        // Button6 or Button8 counts. Both pressed in one frame still yield a single true.
        foreach (var k in BackCandidates) if (Input.GetKeyDown(k)) return true;
        return false;
    }

    /// Logs every joystick button (0–19) pressed this frame.
    public static void LogPressed() {
        for (int i = 0; i < 20; i++) {
            // Relies on JoystickButton0–19 being consecutive KeyCode values. Not gated by Enabled.
            var k = KeyCode.JoystickButton0 + i;
            if (Input.GetKeyDown(k)) Debug.Log(string.Format("[GamepadInput] JoystickButton{0}", i));
        }
    }
}
