// Stand-in for Coffee.UIEffects (UI shader effects package): UIEffect, its preset asset and UIEffectTweener as
// components holding their settings; nothing is drawn.
using System;
using UnityEngine;

namespace Coffee.UIEffects
{
    public enum SamplingFilter { None, BlurFast, BlurMedium, BlurDetail, Pixelation }
    public enum ShadowMode { None, Shadow, Shadow3, Outline, Outline8, Mirror }
    public enum ColorFilter { None, Multiply, Additive, Subtractive, Replace, MultiplyLuminance, MultiplyAdditive, HsvModifier, Contrast }

    public class UIEffectPreset : ScriptableObject
    {
        public SamplingFilter samplingFilter;
        public float samplingIntensity = 0.5f;
        public ShadowMode shadowMode;
        public Vector2 shadowDistance = new Vector2(1f, -1f);
        public int shadowIteration = 1;
        public ColorFilter shadowColorFilter = ColorFilter.Replace;
        public Color shadowColor = Color.black;
        public float shadowFade = 0.9f;
        public float shadowBlurIntensity = 1f;
    }

    public class UIEffect : MonoBehaviour
    {
        [SerializeField] SamplingFilter m_SamplingFilter;
        [SerializeField] float m_SamplingIntensity = 0.5f;
        [SerializeField] ShadowMode m_ShadowMode;
        [SerializeField] Vector2 m_ShadowDistance = new Vector2(1f, -1f);
        [SerializeField] int m_ShadowIteration = 1;
        [SerializeField] ColorFilter m_ShadowColorFilter = ColorFilter.Replace;
        [SerializeField] Color m_ShadowColor = Color.black;
        [SerializeField] float m_ShadowFade = 0.9f;
        [SerializeField] float m_ShadowBlurIntensity = 1f;

        public SamplingFilter samplingFilter { get => m_SamplingFilter; set => m_SamplingFilter = value; }
        public float samplingIntensity { get => m_SamplingIntensity; set => m_SamplingIntensity = Mathf.Clamp01(value); }
        public ShadowMode shadowMode { get => m_ShadowMode; set => m_ShadowMode = value; }
        public Vector2 shadowDistance { get => m_ShadowDistance; set => m_ShadowDistance = value; }
        public int shadowIteration { get => m_ShadowIteration; set => m_ShadowIteration = value; }
        public ColorFilter shadowColorFilter { get => m_ShadowColorFilter; set => m_ShadowColorFilter = value; }
        public Color shadowColor { get => m_ShadowColor; set => m_ShadowColor = value; }
        public float shadowFade { get => m_ShadowFade; set => m_ShadowFade = Mathf.Clamp01(value); }
        public float shadowBlurIntensity { get => m_ShadowBlurIntensity; set => m_ShadowBlurIntensity = Mathf.Clamp01(value); }

        /// <summary>
        /// Copies only the sampling and shadow settings this stub's preset holds; the package's
        /// preset carries every effect setting, and its LoadPreset applies them all.
        /// </summary>
        public void LoadPreset(UIEffectPreset preset)
        {
            if (preset == null) return;
            samplingFilter = preset.samplingFilter; samplingIntensity = preset.samplingIntensity;
            shadowMode = preset.shadowMode; shadowDistance = preset.shadowDistance; shadowIteration = preset.shadowIteration;
            shadowColorFilter = preset.shadowColorFilter; shadowColor = preset.shadowColor;
            shadowFade = preset.shadowFade; shadowBlurIntensity = preset.shadowBlurIntensity;
        }
    }

    /// <summary>
    /// Holds only the wrap and update modes and never advances; the package's tweener animates the
    /// UIEffect's effect rates over time.
    /// </summary>
    public class UIEffectTweener : MonoBehaviour
    {
        public enum WrapMode { Once, Loop, PingPongOnce, PingPongLoop }
        public enum UpdateMode { Normal, Unscaled, Manual }

        [SerializeField] WrapMode m_WrapMode = WrapMode.Loop;
        [SerializeField] UpdateMode m_UpdateMode = UpdateMode.Normal;

        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public UpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }
    }
}
