// Stand-in for LeanTween (asset-store tween library): tweens advanced each frame at EngineHost.AfterUpdate over scaled
// time, or unscaled with setIgnoreTimeScale(true); delay, easing, onUpdate/onComplete, ping-pong, cancel by object or id.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LeanTween defines many more ease types, such as easeOutBounce and easeInElastic; only these
/// exist here, and notUsed, linear and any type Ease does not handle run linear.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInExpo, easeOutExpo,
    easeInOutSine, easeInBack, easeOutBack, easeShake
}

public class LTDescr
{
    static int s_nextId;

    public readonly int id = ++s_nextId;
    internal GameObject owner;
    internal bool hasOwner, started, done, reverse, pingPong, unscaled;
    internal float duration, delay, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action begin;              // captures the start value once the delay has passed
    internal Action<float> apply;       // sets the target from the eased ratio (0..1, past 1 for overshoot)
    internal Action<float> onUpdate;
    internal Action onComplete;

    internal LTDescr(GameObject owner, float duration)
    {
        this.owner = owner; hasOwner = !ReferenceEquals(owner, null); this.duration = Mathf.Max(0f, duration);
    }

    /// <summary>
    /// Only these setters exist; LeanTween's LTDescr also has setLoopCount, setRepeat, setFrom,
    /// setEase with an AnimationCurve and others, which code built against this stub cannot call.
    /// </summary>
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { unscaled = useUnScaledTime; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }

    // Advances by dt; returns true when the tween has finished.
    internal bool Tick(float dt)
    {
        if (delay > 0f) { delay -= dt; if (delay > 0f) return false; dt = -delay; delay = 0f; }
        if (!started) { started = true; begin?.Invoke(); }
        passed += dt;
        float r = duration <= 0f ? 1f : Mathf.Clamp01(passed / duration);
        bool end = r >= 1f;
        float k = Ease(ease, reverse ? 1f - r : r);
        apply?.Invoke(k);
        if (!end) return false;
        // Ping-pong here has no loop count, so it runs until cancelled or its owner is destroyed,
        // and onComplete never fires; LeanTween also has setLoopPingPong with a loop count, which
        // finishes after that many loops.
        if (pingPong) { reverse = !reverse; passed = 0f; return false; }
        return true;
    }

    static float Ease(LeanTweenType t, float x)
    {
        const float s = 1.70158f;
        switch (t)
        {
            case LeanTweenType.easeInQuad: return x * x;
            case LeanTweenType.easeOutQuad: return 1f - (1f - x) * (1f - x);
            case LeanTweenType.easeInOutQuad: return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
            case LeanTweenType.easeInCubic: return x * x * x;
            case LeanTweenType.easeOutCubic: { float y = 1f - x; return 1f - y * y * y; }
            case LeanTweenType.easeInExpo: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
            case LeanTweenType.easeOutExpo: return x >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
            case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * x) - 1f);
            case LeanTweenType.easeInBack: return x * x * ((s + 1f) * x - s);
            case LeanTweenType.easeOutBack: { float y = x - 1f; return y * y * ((s + 1f) * y + s) + 1f; }
            case LeanTweenType.easeShake: return x >= 1f ? 0f : Mathf.Sin(x * Mathf.PI * 4f) * (1f - x); // shakes and settles back at the start
            default: return x;
        }
    }
}

/// <summary>
/// Only these tween kinds are provided; LeanTween also has moveY, moveLocal, rotate, color, size
/// and more.
/// </summary>
public static class LeanTween
{
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        EngineHost.AfterUpdate += Update;
        EngineHost.Resetting += () => s_tweens.Clear();
    }

    static void Update()
    {
        if (s_tweens.Count == 0) return;
        foreach (var t in s_tweens.ToArray())
        {
            if (t.done) continue;
            if (t.hasOwner && t.owner == null) { t.done = true; continue; }
            try
            {
                if (!t.Tick(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) continue;
                t.done = true;
                t.onComplete?.Invoke();
            }
            catch (Exception e) { t.done = true; Debug.LogException(e); }
        }
        s_tweens.RemoveAll(t => t.done);
    }

    static LTDescr Add(GameObject owner, float time, Action begin, Action<float> apply)
    {
        var d = new LTDescr(owner, time) { begin = begin };
        d.apply = k => { if (!d.hasOwner || d.owner != null) apply?.Invoke(k); };
        s_tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, null, k => d.onUpdate?.Invoke(from + (to - from) * k));
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var tr = gameObject.transform; Vector3 from = default;
        return Add(gameObject, time, () => from = tr.position, k => tr.position = from + (to - from) * k);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var tr = gameObject.transform; float from = 0f;
        return Add(gameObject, time, () => from = tr.position.x, k => { var p = tr.position; p.x = from + (to - from) * k; tr.position = p; });
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var tr = gameObject.transform; float from = 0f;
        return Add(gameObject, time, () => from = tr.localPosition.x, k => { var p = tr.localPosition; p.x = from + (to - from) * k; tr.localPosition = p; });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var tr = gameObject.transform; Vector3 from = default;
        return Add(gameObject, time, () => from = tr.localScale, k => tr.localScale = from + (to - from) * k);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale(rectTrans.gameObject, to, time);

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        var tr = gameObject.transform; float from = 0f;
        return Add(gameObject, time, () => from = tr.eulerAngles.y, k => { var e = tr.eulerAngles; e.y = from + (to - from) * k; tr.eulerAngles = e; });
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var tr = gameObject.transform; Quaternion from = Quaternion.identity;
        return Add(gameObject, time, () => from = tr.localRotation, k => tr.localRotation = from * Quaternion.AngleAxis(add * k, axis));
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        var r = gameObject.GetComponent<Renderer>(); float from = 1f;
        return Add(gameObject, time, () => { if (r != null) from = r.material.color.a; },
            k => { if (r == null) return; var c = r.material.color; c.a = from + (to - from) * k; r.material.color = c; });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return Add(canvasGroup.gameObject, time, () => from = canvasGroup.alpha, k => canvasGroup.alpha = from + (to - from) * k);
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null, null).setOnComplete(callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    public static void cancel(GameObject gameObject)
    {
        foreach (var t in s_tweens) if (t.hasOwner && ReferenceEquals(t.owner, gameObject)) t.done = true;
    }

    public static void cancel(int uniqueId)
    {
        foreach (var t in s_tweens) if (t.id == uniqueId) t.done = true;
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time) => LeanTween.scale(transform.gameObject, to, time);
}
