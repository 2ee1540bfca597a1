// Stand-in for Unity's Time: advanced by the stand-in's player loop (UnityEngine.StandIn.Player.Tick).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double realOffset;
        static float scaledTime, scaledDelta, fixedStep = 0.02f;
        internal static float fixedTime;
        internal static bool inFixedTimeStep;

        public static float time
        {
            get { return inFixedTimeStep ? fixedTime : scaledTime; }
        }

        public static float deltaTime
        {
            get { return inFixedTimeStep ? fixedStep : scaledDelta; }
        }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float smoothDeltaTime
        {
            // No smoothing here: it equals the latest scaled delta, unlike Unity.
            get { return scaledDelta; }
        }

        public static float timeSinceLevelLoad { get; private set; }

        public static float fixedUnscaledTime
        {
            // Same value as the fixed-step time here; Unity's version ignores timeScale.
            get { return fixedTime; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value > 0.0001f ? value : 0.0001f; }
        }

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        /// <summary>
        /// Only stored; Advance never reads it, unlike Unity, where it fixes the frame delta.
        /// </summary>
        public static int captureFramerate { get; set; }

        public static bool inFixedTimeStepNow
        {
            get { return inFixedTimeStep; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)(clock.Elapsed.TotalSeconds + realOffset); }
        }

        public static double realtimeSinceStartupAsDouble
        {
            get { return clock.Elapsed.TotalSeconds + realOffset; }
        }

        internal static void Advance(float dt)
        {
            if (dt < 0f)
                dt = 0f;
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            scaledDelta = System.Math.Min(dt, maximumDeltaTime) * timeScale;
            scaledTime += scaledDelta;
            timeSinceLevelLoad += scaledDelta;
            // Unlike Unity's wall-clock value, real time is pushed ahead here so it never trails
            // unscaledTime.
            double behind = unscaledTime - (clock.Elapsed.TotalSeconds + realOffset);
            if (behind > 0)
                realOffset += behind;
        }

        internal static void Reset()
        {
            frameCount = 0;
            unscaledTime = unscaledDeltaTime = scaledTime = scaledDelta = fixedTime = timeSinceLevelLoad = 0f;
            timeScale = 1f;
            inFixedTimeStep = false;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0f;
        }
    }
}
