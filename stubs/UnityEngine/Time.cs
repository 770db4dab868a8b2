// Stand-in for UnityEngine.Time (Unity engine): simulated frame clock advanced by EngineHost.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_Real;
        static float s_TimeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        /// <summary>
        /// Advances by the simulated step here; Unity's realtimeSinceStartup follows the wall
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Real;
        public static double realtimeSinceStartupAsDouble => s_Real;
        public static int frameCount { get; private set; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
            s_Unscaled += dt;
            s_Real += dt;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_Real = 0;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
