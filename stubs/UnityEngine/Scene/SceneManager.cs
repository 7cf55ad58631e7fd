// Stands in for Unity's SceneManagement: Scene, SceneManager, LoadSceneMode/LoadSceneParameters. Scenes are named and
// empty when loaded (scene files are not written); new GameObjects go to the active scene. Loads complete on the next
// frame, as Unity's do.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    [Flags] public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }
    [Flags] public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    [Serializable]
    public partial struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        /// <summary>
        /// localPhysicsMode is never read by the loading code here, so no separate physics scene is
        /// made as Unity does for a mode other than None.
        /// </summary>
        public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
        public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode) { loadSceneMode = mode; localPhysicsMode = physicsMode; }
    }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        internal readonly int Handle = ++s_NextHandle;
        internal string Name;
        internal string Path;
        internal int BuildIndex;
        internal bool IsLoaded;
    }

    public partial struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(SceneData data) { m_Handle = data?.Handle ?? 0; }
        internal SceneData Data => SceneManager.Find(m_Handle);
        public int handle => m_Handle;
        public bool IsValid() => Data != null;
        public string name { get => Data?.Name; set { if (Data != null) Data.Name = value; } }
        public string path => Data?.Path ?? "";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data?.IsLoaded ?? false;
        public bool isDirty => false;
        public bool isSubScene { get => false; set { } }
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var d = Data;
            return d == null ? new GameObject[0] : Engine.AllGameObjects().Where(g => g.m_Transform.m_Parent == null && g.m_Scene == d).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public partial class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData ActiveData;
        internal static readonly SceneData DontDestroyData = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData Find(int handle) => handle == 0 ? null : handle == DontDestroyData.Handle ? DontDestroyData : s_Loaded.FirstOrDefault(s => s.Handle == handle);

        /// <summary>Drops every scene and opens the untitled start scene (build index 0 if scenes are registered).</summary>
        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            var first = new SceneData { Name = Player.BuildScenes.Count > 0 ? Player.BuildScenes[0] : "Untitled", BuildIndex = 0, IsLoaded = true };
            first.Path = "Assets/Scenes/" + first.Name + ".unity";
            s_Loaded.Add(first);
            ActiveData = first;
        }

        public static int sceneCount => s_Loaded.Count;
        public static int loadedSceneCount => s_Loaded.Count(s => s.IsLoaded);
        public static int sceneCountInBuildSettings => Player.BuildScenes.Count;
        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.Name == name || s.Path == name));
        public static Scene GetSceneByPath(string scenePath) => new Scene(s_Loaded.FirstOrDefault(s => s.Path == scenePath));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.FirstOrDefault(s => s.BuildIndex == buildIndex));

        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.IsLoaded || d == DontDestroyData) return false;
            var old = ActiveData;
            ActiveData = d;
            if (old != d) activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }

        public static Scene CreateScene(string sceneName) => CreateScene(sceneName, default);
        /// <summary>
        /// The parameters are ignored and a name already loaded is not rejected, so two scenes may
        /// share a name, unlike Unity, which requires a unique name.
        /// </summary>
        public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
        {
            var d = new SceneData { Name = sceneName, BuildIndex = -1, IsLoaded = true, Path = "" };
            s_Loaded.Add(d);
            return new Scene(d);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // Returns silently for a null object, a child object or an unknown scene, where Unity
            // raises an error.
            if (go == null || go.m_Transform.m_Parent != null || scene.Data == null) return;
            go.m_Scene = scene.Data;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, new LoadSceneParameters(LoadSceneMode.Single));
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, new LoadSceneParameters(mode));
        /// <summary>
        /// Returns default, an invalid Scene, where Unity returns the scene being loaded.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { LoadSceneAsync(sceneName, parameters); return default; }
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, new LoadSceneParameters(LoadSceneMode.Single));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, new LoadSceneParameters(mode));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Player.BuildScenes.Count)
            {
                Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return LoadSceneAsync(Player.BuildScenes[sceneBuildIndex], new LoadSceneParameters(mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
            var index = Player.BuildScenes.IndexOf(name);
            // With no build scenes registered, every name is accepted and loaded with build index
            // -1; Unity rejects names missing from the build settings.
            if (Player.BuildScenes.Count > 0 && index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation(false);
            op.m_Complete = o =>
            {
                if (!o.allowSceneActivation) { o.progress = 0.9f; return false; }
                if (Time.frameCount <= o.m_StartFrame) { o.progress = 0.9f; return false; }
                Load(name, index, parameters.loadSceneMode);
                return true;
            };
            Engine.AddOperation(op);
            return op;
        }

        static void Load(string name, int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray()) Unload(s);
            var d = new SceneData { Name = name, BuildIndex = index, IsLoaded = true, Path = "Assets/Scenes/" + name + ".unity" };
            s_Loaded.Add(d);
            if (mode == LoadSceneMode.Single || ActiveData == null)
            {
                var old = ActiveData;
                ActiveData = d;
                Time.LevelLoadTime = Time.time;
                activeSceneChanged?.Invoke(new Scene(old), new Scene(d));
            }
            sceneLoaded?.Invoke(new Scene(d), mode);
        }

        static void Unload(SceneData s)
        {
            Engine.DestroyAll(s);
            s.IsLoaded = false;
            s_Loaded.Remove(s);
            if (ActiveData == s) ActiveData = s_Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(s));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        /// <summary>
        /// The options argument is dropped here and in the Scene overload below, so
        /// UnloadAllEmbeddedSceneObjects has no effect.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            // Like Unity: the last loaded scene cannot be unloaded.
            if (d == null || d == DontDestroyData || s_Loaded.Count <= 1) return null;
            var op = new AsyncOperation(false);
            op.m_Complete = o => { if (s_Loaded.Contains(d)) Unload(d); return true; };
            Engine.AddOperation(op);
            return op;
        }
        /// <summary>
        /// Only schedules the unload and reports whether it was scheduled; Unity's obsolete
        /// UnloadScene unloads at once.
        /// </summary>
        [Obsolete] public static bool UnloadScene(string sceneName) { var op = UnloadSceneAsync(sceneName); return op != null; }
    }

    public partial struct CreateSceneParameters
    {
        public LocalPhysicsMode localPhysicsMode;
        public CreateSceneParameters(LocalPhysicsMode physicsMode) { localPhysicsMode = physicsMode; }
    }

    public static partial class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < Player.BuildScenes.Count ? "Assets/Scenes/" + Player.BuildScenes[buildIndex] + ".unity" : "";
        public static int GetBuildIndexByScenePath(string scenePath) => Player.BuildScenes.IndexOf(Path.GetFileNameWithoutExtension(scenePath ?? ""));
    }
}
