// Stand-in for DOTween (DG.Tweening, asset-store tween library): the AudioSource DOFade/DOPitch shortcuts, run each
// frame at EngineHost.AfterUpdate over scaled time with DOTween's default OutQuad ease.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public abstract class Tween
    {
        static readonly List<Tween> s_running = new List<Tween>();

        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal bool started;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.AfterUpdate += Update;
            EngineHost.Resetting += () => s_running.Clear();
        }

        internal void Start() => s_running.Add(this);
        internal abstract void Begin();
        internal abstract void Apply(float eased);

        static void Update()
        {
            if (s_running.Count == 0) return;
            foreach (var t in s_running.ToArray())
            {
                if (t.target == null) { s_running.Remove(t); continue; }
                if (!t.started) { t.started = true; t.Begin(); }
                t.elapsed += Time.deltaTime;
                float r = t.duration <= 0f ? 1f : Mathf.Clamp01(t.elapsed / t.duration);
                t.Apply(1f - (1f - r) * (1f - r));
                if (r >= 1f) s_running.Remove(t);
            }
        }
    }

    /// <summary>
    /// Tweener here offers no settings: the ease stays OutQuad and there is no SetEase, SetDelay,
    /// OnComplete or Kill, which DOTween provides through its settings extensions; a tween ends
    /// when it finishes or when its target is destroyed.
    /// </summary>
    public abstract class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.volume, v => target.volume = v, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOPitch(this AudioSource target, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.pitch, v => target.pitch = v, endValue, duration);
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<float> m_Get;
        readonly Action<float> m_Set;
        readonly float m_End;
        float m_Start;

        internal TweenerCore(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            this.target = target; m_Get = get; m_Set = set; m_End = end; this.duration = duration;
            Start();
        }

        internal override void Begin() => m_Start = m_Get();
        internal override void Apply(float eased) => m_Set(m_Start + (m_End - m_Start) * eased);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}
