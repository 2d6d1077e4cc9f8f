// Stands in for UnityEngine.Time: frame and game time, advanced by Engine.Tick.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Frame and game time advance only when Advance is called with a step. deltaTime is that step
    /// times timeScale with no cap, unlike Unity, which clamps it to maximumDeltaTime.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float levelLoadTime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        // Wall-clock seconds, but never behind the ticked time (so a fast-ticking host still sees time pass).
        public static float realtimeSinceStartup
        {
            get { return Math.Max((float)clock.Elapsed.TotalSeconds, unscaledTime); }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
