// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state, a particle count over scaled time and the
// main/emission/shape modules as data (module structs write through to the system, as in Unity); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12 }

    [Serializable]
    public struct MinMaxCurve
    {
        [SerializeField] ParticleSystemCurveMode m_Mode;
        [SerializeField] float m_ConstantMin, m_ConstantMax;
        public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = 0f; m_ConstantMax = constant; }
        public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }
        public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
        public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
        public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
        public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    [Serializable]
    public struct MinMaxGradient
    {
        [SerializeField] Color m_ColorMin, m_ColorMax;
        [SerializeField] Gradient m_Gradient;
        public MinMaxGradient(Color color) { m_ColorMin = color; m_ColorMax = color; m_Gradient = null; }
        public MinMaxGradient(Color min, Color max) { m_ColorMin = min; m_ColorMax = max; m_Gradient = null; }
        public MinMaxGradient(Gradient gradient) { m_ColorMin = m_ColorMax = Color.white; m_Gradient = gradient; }
        public Gradient gradient { get => m_Gradient; set => m_Gradient = value; }
        public Color color { get => m_ColorMax; set => m_ColorMax = value; }
        public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }
        public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_ShapeEnabled = true;
        [SerializeField] ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] float m_ShapeRadius = 1f;
        [SerializeField] bool m_ColorOverLifetimeEnabled;
        [SerializeField] MinMaxGradient m_ColorOverLifetime = Color.white;

        bool m_Playing, m_Paused, m_Emitting, m_WasActive;
        float m_Time, m_EmitCarry;
        readonly List<float> m_Ages = new List<float>();

        static readonly List<ParticleSystem> s_All = new List<ParticleSystem>();
        public ParticleSystem() { s_All.Add(this); }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem ps) { s = ps; }
            public float duration { get => s.m_Duration; set => s.m_Duration = value; }
            public bool loop { get => s.m_Looping; set => s.m_Looping = value; }
            public bool playOnAwake { get => s.m_PlayOnAwake; set => s.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => s.m_StartLifetime; set => s.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => s.m_StartSpeed; set => s.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => s.m_StartSize; set => s.m_StartSize = value; }
            public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
            public int maxParticles { get => s.m_MaxParticles; set => s.m_MaxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem ps) { s = ps; }
            public bool enabled { get => s.m_EmissionEnabled; set => s.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.m_RateOverTime; set => s.m_RateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem ps) { s = ps; }
            public bool enabled { get => s.m_ShapeEnabled; set => s.m_ShapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => s.m_ShapeType; set => s.m_ShapeType = value; }
            public float radius { get => s.m_ShapeRadius; set => s.m_ShapeRadius = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem ps) { s = ps; }
            public bool enabled { get => s.m_ColorOverLifetimeEnabled; set => s.m_ColorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => s.m_ColorOverLifetime; set => s.m_ColorOverLifetime = value; }
        }

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        /// <summary>
        /// Shape and color-over-lifetime settings are only stored, and the simulation never reads
        /// them, whereas Unity uses them to place and tint the particles it emits.
        /// </summary>
        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused;
        public bool isEmitting => m_Playing && !m_Paused && m_Emitting;
        public float time { get => m_Time; set => m_Time = Mathf.Max(0f, value); }
        public int particleCount => m_Ages.Count;
        /// <summary>
        /// This stub ignores withChildren, unlike Unity, where IsAlive with withChildren true also
        /// reports a system as alive while any child system is alive.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => (m_Playing && m_Emitting) || m_Ages.Count > 0;

        IEnumerable<ParticleSystem> Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.PlayOne(); }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Targets(withChildren))
            {
                p.m_WasActive |= p.gameObject.activeInHierarchy;
                p.m_Playing = p.m_Paused = p.m_Emitting = false;
                p.m_Time = 0f; p.m_EmitCarry = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.m_Ages.Clear();
            }
        }
        public void Pause(bool withChildren = true) { foreach (var p in Targets(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.m_Ages.Clear(); }
        public void Emit(int count) { for (int i = 0; i < count && m_Ages.Count < m_MaxParticles; i++) m_Ages.Add(0f); }

        void PlayOne()
        {
            m_WasActive |= gameObject.activeInHierarchy;
            if (m_Paused) { m_Paused = false; return; }
            if (m_Playing) return;
            m_Playing = m_Emitting = true;
            m_Time = 0f; m_EmitCarry = 0f;
        }

        void Tick(float dt)
        {
            bool active = gameObject.activeInHierarchy;
            if (active && !m_WasActive && m_PlayOnAwake) PlayOne();
            if (!active && m_WasActive) { Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear); }
            m_WasActive = active;
            if (!active || m_Paused || dt <= 0f) return;
            // Lifetime is always startLifetime.constantMax here, whatever the curve mode, and each
            // particle is only an age; Unity picks a random lifetime between the two constants in
            // TwoConstants mode and evaluates curves in the curve modes.
            float life = m_StartLifetime.constantMax;
            for (int i = m_Ages.Count - 1; i >= 0; i--) { m_Ages[i] += dt; if (m_Ages[i] >= life) m_Ages.RemoveAt(i); }
            if (!m_Playing) return;
            if (m_Emitting)
            {
                float step = m_Looping ? dt : Mathf.Min(dt, Mathf.Max(0f, m_Duration - m_Time));
                m_Time += dt;
                if (m_EmissionEnabled)
                {
                    // The emission rate is likewise read only as rateOverTime.constantMax, while
                    // Unity evaluates the rate curve over the system's time.
                    m_EmitCarry += m_RateOverTime.constantMax * step;
                    int n = (int)m_EmitCarry; m_EmitCarry -= n;
                    Emit(n);
                }
                if (m_Time >= m_Duration)
                {
                    if (m_Looping) m_Time %= Mathf.Max(1e-4f, m_Duration);
                    else m_Emitting = false;
                }
            }
            if (!m_Emitting && m_Ages.Count == 0) { m_Playing = false; m_Time = 0f; }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FrameStart += () =>
            {
                s_All.RemoveAll(p => p == null);
                float dt = Time.deltaTime;
                foreach (var p in s_All.ToArray()) if (p != null) p.Tick(dt);
            };
            EngineHost.Resetting += () => s_All.Clear();
        }
    }
}
