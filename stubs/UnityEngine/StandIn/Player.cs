// The stand-in's frame driver: it does what the Unity player does around the scripts (boot, frames, pause/focus, quit).
// Written for this project from its callers (the host program and the tests). Not part of Unity's API.
//
// Time: every frame advances the clock by FrameDeltaTime (1/60 s by default), whatever the wall clock says, so runs are
// repeatable; Time.realtimeSinceStartup follows the same clock. With Paced = true a frame also waits until the wall clock
// has caught up (the host uses this so that real network waits and frame time agree).
// Threading: the thread that calls Boot/Frame is the main thread; it gets a SynchronizationContext whose posts run during
// Frame (Update phase), so awaits on plain Tasks come back on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;
using PL = UnityEngine.PlayerLoop;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        static bool s_Booted;
        static bool s_InFrame;
        static readonly HashSet<Assembly> s_Initialized = new HashSet<Assembly>();
        static readonly Stopwatch s_Wall = new Stopwatch();
        static readonly MainThreadContext s_Context = new MainThreadContext();

        /// <summary>Seconds the clock advances per frame (scaled by Time.timeScale for Time.deltaTime).</summary>
        public static float FrameDeltaTime { get; set; } = 1f / 60f;
        /// <summary>When true, Frame() sleeps so that frames follow the wall clock.</summary>
        public static bool Paced { get; set; }
        /// <summary>When false, Debug.Log* only raises the Application log events.</summary>
        public static bool LogToConsole { get; set; } = true;
        /// <summary>Scene names in build order (SceneManager build indexes). Empty: any scene name loads.</summary>
        public static List<string> BuildScenes { get; } = new List<string>();
        /// <summary>URLs given to Application.OpenURL, oldest first.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();
        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }
        public static int ExitCode { get; internal set; }
        public static string[] ResourceFolders => Resources.Folders;

        public static string Version { get => Application.version; set => Application.version = value; }
        public static string ProductName { get => Application.productName; set => Application.productName = value; }
        public static string CompanyName { get => Application.companyName; set => Application.companyName = value; }
        public static string Identifier { get => Application.identifier; set => Application.identifier = value; }
        public static SystemLanguage SystemLanguage { get => Application.systemLanguage; set => Application.systemLanguage = value; }
        public static NetworkReachability InternetReachability { get => Application.internetReachability; set => Application.internetReachability = value; }
        public static string DeviceUniqueIdentifier { get => SystemInfo.deviceUniqueIdentifier; set => SystemInfo.deviceUniqueIdentifier = value; }

        /// <summary>
        /// Starts the player: persistentDataPath (created), the folders Resources reads from, PlayerPrefs from that path, and
        /// the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies (those before scene load, then after).
        /// Later calls reset the paths, PlayerPrefs, OpenURL records and the quit flag, and initialise assemblies not seen yet.
        /// </summary>
        public static void Boot(string persistentDataPath, params string[] resourceFolders)
        {
            TakeMainThread();
            var path = Path.GetFullPath(persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"));
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            Resources.Folders = (resourceFolders ?? new string[0]).Where(f => f != null).Select(Path.GetFullPath).ToArray();
            Resources.ClearCache();
            PlayerPrefs.Load();
            lock (OpenedUrls) OpenedUrls.Clear();
            QuitRequested = false;
            ExitCode = 0;
            if (!s_Booted)
            {
                s_Booted = true;
                Time.ResetClock();
                s_Wall.Restart();
                SceneManager.ResetScenes();
            }
            RunInitializers(Assembly.GetCallingAssembly());
        }

        static void TakeMainThread()
        {
            Engine.MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        static void RunInitializers(Assembly caller)
        {
            var asms = new List<Assembly>();
            var seen = new HashSet<string>();
            void Walk(Assembly a)
            {
                if (a == null || a.IsDynamic || !seen.Add(a.FullName)) return;
                var name = a.GetName().Name;
                if (name.StartsWith("System") || name.StartsWith("Microsoft") || name == "mscorlib" || name == "netstandard" || name.StartsWith("xunit") || name == "Newtonsoft.Json") return;
                asms.Add(a);
                foreach (var r in a.GetReferencedAssemblies())
                {
                    try { Walk(Assembly.Load(r)); } catch { }
                }
            }
            Walk(Assembly.GetEntryAssembly());
            Walk(caller);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) Walk(a);
            var fresh = asms.Where(a => !s_Initialized.Contains(a)).ToList();
            foreach (var a in fresh) s_Initialized.Add(a);

            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            foreach (var a in fresh)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attr;
                        try { attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(); } catch { continue; }
                        if (attr != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((m, attr.loadType));
                    }
            }
            var order = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
            foreach (var phase in order)
                foreach (var (m, _) in methods.Where(x => x.t == phase))
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        /// <summary>Runs one frame through the current PlayerLoop (UniTask's runners included).</summary>
        public static void Frame()
        {
            if (!s_Booted) throw new InvalidOperationException("Player.Boot must be called before Player.Frame.");
            if (s_InFrame) throw new InvalidOperationException("Player.Frame cannot be called from inside a frame.");
            TakeMainThread();
            s_InFrame = true;
            try
            {
                var root = LowLevel.PlayerLoop.Current;
                if (root.subSystemList != null)
                    foreach (var phase in root.subSystemList)
                    {
                        if (phase.type == typeof(PL.FixedUpdate))
                        {
                            while (Time.NextFixedStep())
                            {
                                Time.inFixedTimeStep = true;
                                try { Run(phase); } finally { Time.inFixedTimeStep = false; }
                            }
                        }
                        else Run(phase);
                    }
            }
            finally { s_InFrame = false; }
            if (Paced)
            {
                var wait = Time.unscaledTime - s_Wall.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        static void Run(PlayerLoopSystem sys)
        {
            if (sys.updateDelegate != null)
            {
                try { sys.updateDelegate(); } catch (Exception e) { Debug.LogException(e); }
            }
            else if (sys.type != null) Native(sys.type);
            if (sys.subSystemList != null) foreach (var s in sys.subSystemList) Run(s);
        }

        static void Native(Type t)
        {
            if (t == typeof(PL.TimeUpdate.WaitForLastPresentationAndUpdateTime)) Time.Advance(FrameDeltaTime);
            else if (t == typeof(PL.EarlyUpdate.UpdatePreloading) || t == typeof(PL.EarlyUpdate.UnityWebRequestUpdate)) Engine.ProcessOperations();
            else if (t == typeof(PL.FixedUpdate.ScriptRunDelayedStartupFrame)) Engine.StartBehaviours();
            else if (t == typeof(PL.FixedUpdate.ScriptRunBehaviourFixedUpdate)) Engine.RunBehaviours("FixedUpdate");
            else if (t == typeof(PL.FixedUpdate.ScriptRunDelayedFixedFrameRate)) Coroutines.Run(CoroutinePhase.FixedUpdate);
            else if (t == typeof(PL.Update.ScriptRunBehaviourUpdate)) { Engine.StartBehaviours(); Engine.RunBehaviours("Update"); }
            else if (t == typeof(PL.Update.ScriptRunDelayedDynamicFrameRate)) Coroutines.Run(CoroutinePhase.Update);
            else if (t == typeof(PL.Update.ScriptRunDelayedTasks)) s_Context.Run();
            else if (t == typeof(PL.PreLateUpdate.ScriptRunBehaviourLateUpdate)) Engine.RunBehaviours("LateUpdate");
            else if (t == typeof(PL.PostLateUpdate.PlayerSendFrameComplete)) Coroutines.Run(CoroutinePhase.EndOfFrame);
            else if (t == typeof(PL.PostLateUpdate.ScriptRunDelayedDestroy)) Engine.ProcessDestroys();
        }

        /// <summary>Runs frames until maxFrames have run or Application.Quit() was called; returns the number run.</summary>
        public static int RunFrames(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !QuitRequested) { Frame(); n++; }
            return n;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active MonoBehaviour.</summary>
        public static void Pause(bool paused) { TakeMainThread(); Engine.SendToAll("OnApplicationPause", paused); }

        /// <summary>Sends OnApplicationFocus(focused) to every active MonoBehaviour and raises Application.focusChanged.</summary>
        public static void Focus(bool focused) { TakeMainThread(); Engine.SendToAll("OnApplicationFocus", focused); Application.RaiseFocusChanged(focused); }

        /// <summary>OnApplicationQuit to all, Application.quitting, PlayerPrefs saved, then everything destroyed.</summary>
        public static void Quit()
        {
            TakeMainThread();
            Engine.SendToAll("OnApplicationQuit", null);
            try { Application.RaiseQuitting(); } catch (Exception e) { Debug.LogException(e); }
            try { PlayerPrefs.Save(); } catch (Exception e) { Debug.LogException(e); }
            Engine.DestroyAll(null);
            QuitRequested = true;
        }

        /// <summary>Destroys all objects and scenes, clears PlayerPrefs in memory, OpenURL records and the quit flag; the clock
        /// restarts at zero. UniTask's player loop stays installed.</summary>
        public static void Reset()
        {
            TakeMainThread();
            Engine.DestroyAll(null);
            SceneManager.ResetScenes();
            PlayerPrefs.ClearMemory();
            Resources.ClearCache();
            lock (OpenedUrls) OpenedUrls.Clear();
            QuitRequested = false;
            ExitCode = 0;
            Time.ResetClock();
            s_Wall.Restart();
            s_Context.Clear();
        }

        /// <summary>Queues posts from any thread and runs them on the main thread during Frame.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == Engine.MainThreadId) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
                    done.Wait();
                    if (error != null) throw error;
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            internal void Run()
            {
                var n = m_Queue.Count;
                while (n-- > 0 && m_Queue.TryDequeue(out var item))
                {
                    try { item.cb(item.state); } catch (Exception e) { Debug.LogException(e); }
                }
            }
            internal void Clear() { while (m_Queue.TryDequeue(out _)) { } }
        }
    }
}
