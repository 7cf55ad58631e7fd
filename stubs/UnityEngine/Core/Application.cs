// Stands in for Unity's Application (paths, platform, product data, OpenURL, Quit, log events), RuntimePlatform,
// NetworkReachability, SystemLanguage, SystemInfo and Screen as a standalone player has them.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        /// <summary>
        /// Unlike Unity, which builds the persistent data path from the company and product names,
        /// this stub uses a fixed folder under the system temp directory.
        /// </summary>
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "standin-player");
        static readonly object s_LogLock = new object();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event LowMemoryCallback lowMemory;

        public static string persistentDataPath { get => s_PersistentDataPath; internal set => s_PersistentDataPath = value; }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "standin-player-cache");
        public static string consoleLogPath => "";
        public static string absoluteURL => "";
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isBatchMode => false;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string version { get; internal set; } = "1.0";
        public static string identifier { get; internal set; } = "com.standin.player";
        public static string productName { get; internal set; } = "Player";
        public static string companyName { get; internal set; } = "StandIn";
        public static bool genuine => true;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Unity opens the URL in the system browser; this stub only adds it to Player.OpenedUrls.
        /// </summary>
        public static void OpenURL(string url) { lock (Player.OpenedUrls) Player.OpenedUrls.Add(url); }
        public static void Quit() => Quit(0);
        /// <summary>
        /// In a player, Unity ends the application; this stub only records the exit code and a quit
        /// request on Player.
        /// </summary>
        public static void Quit(int exitCode) { Player.ExitCode = exitCode; Player.QuitRequested = true; }
        public static void Unload() => Quit();

        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static bool AskWantsToQuit() { if (wantsToQuit == null) return true; foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return false; return true; }
        internal static void RaiseFocusChanged(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); }
        internal static void RaiseLowMemory() => lowMemory?.Invoke();

        internal static void Emit(string message, string stackTrace, LogType type)
        {
            if (Player.LogToConsole)
            {
                var prefix = type == LogType.Log ? "" : type + ": ";
                lock (s_LogLock) Console.WriteLine(prefix + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            }
            try { logMessageReceivedThreaded?.Invoke(message, stackTrace, type); } catch (Exception e) { Console.WriteLine("Exception in logMessageReceivedThreaded: " + e); }
            if (Engine.MainThreadId == -1 || Thread.CurrentThread.ManagedThreadId == Engine.MainThreadId)
            {
                try { logMessageReceived?.Invoke(message, stackTrace, type); } catch (Exception e) { Console.WriteLine("Exception in logMessageReceived: " + e); }
            }
        }
    }

    public static partial class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier { get; internal set; } = "standin-device-0001";
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "StandIn";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// These are fixed figures in this stub: 8192 MB of memory here and 1024 MB of graphics
        /// memory below. Unity reports the device's own.
        /// </summary>
        public static int systemMemorySize => 8192;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "None";
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsVibration => false;
    }

    public static partial class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and give the real display size; here they
        /// are settable, with fixed 1920x1080 defaults.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }
}
