// Stand-in for UnityEngine.AnimationCurve / Keyframe / Gradient (Unity engine): keyed curves and colour gradients that evaluate.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys
        {
            get => (Keyframe[])K.Clone();
            set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        }
        Keyframe[] K => m_Keys ?? (m_Keys = new Keyframe[0]);
        public int length => K.Length;
        public Keyframe this[int i] => K[i];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        /// <summary>
        /// A key at a time that already has a key is added as a second key here, and the index of a
        /// key at that time is returned; Unity adds nothing in that case and returns -1.
        /// </summary>
        public int AddKey(Keyframe k)
        {
            var list = new System.Collections.Generic.List<Keyframe>(K) { k };
            keys = list.ToArray();
            return Array.FindIndex(m_Keys, x => x.time == k.time);
        }

        // Cubic Hermite between keys using their tangents; clamped outside the key range.
        public float Evaluate(float t)
        {
            var k = K;
            if (k.Length == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (t > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            if (t0 == t1) return new AnimationCurve(new Keyframe(t0, v0));
            float tan = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0, tan), new Keyframe(t1, v1, tan, 0));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1)
            => t0 == t1 ? new AnimationCurve(new Keyframe(t0, v0)) : new AnimationCurve(new Keyframe(t0, v0, 0, 0), new Keyframe(t1, v1, 0, 0));
        public static AnimationCurve Constant(float t0, float t1, float v) => new AnimationCurve(new Keyframe(t0, v), new Keyframe(t1, v));
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])(m_ColorKeys ?? new GradientColorKey[0]).Clone(); set => SetKeys(value, m_AlphaKeys); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])(m_AlphaKeys ?? new GradientAlphaKey[0]).Clone(); set => SetKeys(m_ColorKeys, value); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])(colorKeys ?? new GradientColorKey[0]).Clone();
            m_AlphaKeys = (GradientAlphaKey[])(alphaKeys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float t)
        {
            Color c = Color.white; float a = 1f;
            var ck = m_ColorKeys ?? new GradientColorKey[0];
            if (ck.Length > 0)
            {
                if (t <= ck[0].time) c = ck[0].color;
                else if (t >= ck[ck.Length - 1].time) c = ck[ck.Length - 1].color;
                else for (int i = 0; i < ck.Length - 1; i++)
                        if (t <= ck[i + 1].time) { c = Color.Lerp(ck[i].color, ck[i + 1].color, Mathf.InverseLerp(ck[i].time, ck[i + 1].time, t)); break; }
            }
            var ak = m_AlphaKeys ?? new GradientAlphaKey[0];
            if (ak.Length > 0)
            {
                if (t <= ak[0].time) a = ak[0].alpha;
                else if (t >= ak[ak.Length - 1].time) a = ak[ak.Length - 1].alpha;
                else for (int i = 0; i < ak.Length - 1; i++)
                        if (t <= ak[i + 1].time) { a = Mathf.Lerp(ak[i].alpha, ak[i + 1].alpha, Mathf.InverseLerp(ak[i].time, ak[i + 1].time, t)); break; }
            }
            c.a = a;
            return c;
        }
    }
}
