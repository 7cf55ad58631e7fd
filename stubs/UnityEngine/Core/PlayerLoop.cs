// Stands in for Unity's low-level PlayerLoop (UnityEngine.LowLevel.PlayerLoop, PlayerLoopSystem) and the phase marker
// types of UnityEngine.PlayerLoop that UniTask inserts its runners beside. The stand-in's frame driver walks the current
// loop each frame: systems with an updateDelegate are called; the engine's own steps are found by their marker type.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;

namespace UnityEngine.LowLevel
{
    public partial struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();
        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public IntPtr updateFunction;
        public IntPtr loopConditionFunction;
        public override string ToString() => type?.Name;
    }

    public partial class PlayerLoop
    {
        static PlayerLoopSystem s_Current = GetDefaultPlayerLoop();
        internal static PlayerLoopSystem Current => s_Current;

        public static PlayerLoopSystem GetCurrentPlayerLoop() => s_Current;
        /// <summary>
        /// The struct is stored as given, so its subSystemList arrays stay shared with the caller.
        /// Later edits to those arrays, or to the arrays of a loop got from GetCurrentPlayerLoop,
        /// change the live loop here. Unity copies the loop into the engine and applies changes
        /// only on SetPlayerLoop.
        /// </summary>
        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_Current = loop;

        static PlayerLoopSystem Sys(Type t, params Type[] subs)
        {
            var list = new PlayerLoopSystem[subs.Length];
            for (int i = 0; i < subs.Length; i++) list[i] = new PlayerLoopSystem { type = subs[i] };
            return new PlayerLoopSystem { type = t, subSystemList = list };
        }

        /// <summary>
        /// Each phase here lists only one to four marker subsystems. Unity's default loop has many
        /// more per phase, so a search for a subsystem not listed here finds nothing.
        /// </summary>
        public static PlayerLoopSystem GetDefaultPlayerLoop() => new PlayerLoopSystem
        {
            subSystemList = new[]
            {
                Sys(typeof(UnityEngine.PlayerLoop.TimeUpdate), typeof(UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime)),
                Sys(typeof(UnityEngine.PlayerLoop.Initialization), typeof(UnityEngine.PlayerLoop.Initialization.PlayerUpdateTime)),
                Sys(typeof(UnityEngine.PlayerLoop.EarlyUpdate), typeof(UnityEngine.PlayerLoop.EarlyUpdate.UpdatePreloading), typeof(UnityEngine.PlayerLoop.EarlyUpdate.UnityWebRequestUpdate)),
                Sys(typeof(UnityEngine.PlayerLoop.FixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunDelayedStartupFrame), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate), typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunDelayedFixedFrameRate)),
                Sys(typeof(UnityEngine.PlayerLoop.PreUpdate), typeof(UnityEngine.PlayerLoop.PreUpdate.SendMouseEvents)),
                Sys(typeof(UnityEngine.PlayerLoop.Update), typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate), typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedTasks)),
                Sys(typeof(UnityEngine.PlayerLoop.PreLateUpdate), typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate)),
                Sys(typeof(UnityEngine.PlayerLoop.PostLateUpdate), typeof(UnityEngine.PlayerLoop.PostLateUpdate.PlayerSendFrameComplete), typeof(UnityEngine.PlayerLoop.PostLateUpdate.ScriptRunDelayedDestroy)),
            }
        };
    }
}

namespace UnityEngine.PlayerLoop
{
    public partial struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
    public partial struct Initialization { public struct PlayerUpdateTime { } }
    public partial struct EarlyUpdate { public struct UpdatePreloading { } public struct UnityWebRequestUpdate { } }
    public partial struct FixedUpdate { public struct ScriptRunDelayedStartupFrame { } public struct ScriptRunBehaviourFixedUpdate { } public struct ScriptRunDelayedFixedFrameRate { } }
    public partial struct PreUpdate { public struct SendMouseEvents { } }
    public partial struct Update { public struct ScriptRunBehaviourUpdate { } public struct ScriptRunDelayedDynamicFrameRate { } public struct ScriptRunDelayedTasks { } }
    public partial struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    /// <summary>PlayerSendFrameComplete resumes WaitForEndOfFrame coroutines; ScriptRunDelayedDestroy runs the destroys due.</summary>
    public partial struct PostLateUpdate { public struct PlayerSendFrameComplete { } public struct ScriptRunDelayedDestroy { } }
}
