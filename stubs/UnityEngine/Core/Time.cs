// Stands in for Unity's Time: a frame clock that the stand-in's frame driver (UnityEngine.StandIn.Player) advances by a
// fixed step per frame (Player.FrameDeltaTime, 1/60 s by default), so time is the same on every run.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
namespace UnityEngine
{
    public static partial class Time
    {
        static float s_DeltaTime, s_Time, s_FixedTime;
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount => frameCount;
        public static float time => inFixedTimeStep ? s_FixedTime : s_Time;
        public static double timeAsDouble => time;
        public static float deltaTime => inFixedTimeStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime { get; internal set; }
        public static double unscaledTimeAsDouble => unscaledTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime => s_DeltaTime;
        /// <summary>Follows the frame clock (unscaled), not the wall clock.</summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static double realtimeSinceStartupAsDouble => unscaledTime;
        public static float timeSinceLevelLoad => s_Time - LevelLoadTime;
        public static float fixedTime => s_FixedTime;
        public static float fixedUnscaledTime => s_FixedTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static bool inFixedTimeStep { get; internal set; }
        public static int captureFramerate { get; set; }
        internal static float LevelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            s_DeltaTime = System.Math.Min(dt, maximumDeltaTime) * timeScale;
            s_Time += s_DeltaTime;
        }

        /// <summary>True while another fixed step fits into the time passed; advances the fixed clock by one step.</summary>
        internal static bool NextFixedStep()
        {
            if (timeScale <= 0 || s_FixedTime + fixedDeltaTime > s_Time + 1e-6f) return false;
            s_FixedTime += fixedDeltaTime;
            return true;
        }

        internal static void ResetClock() { frameCount = 0; unscaledTime = 0; unscaledDeltaTime = 0; s_DeltaTime = 0; s_Time = 0; s_FixedTime = 0; LevelLoadTime = 0; timeScale = 1f; }
    }
}
