// Stand-in for Zenject's contexts (Context, StaticContext, ProjectContext, SceneContext, SceneContextRegistry,
// GameObjectContext), written for this project from its callers.
//
// Host hooks (Unity's scene files and ProjectContext prefab are not here, so the host supplies what they held):
//  - StaticContext.Container: the root container, parent of the project container (bind launch settings there).
//  - ProjectContext.Setup: called with the new ProjectContext (its GameObject still inactive) on first access of
//    ProjectContext.Instance, before it installs; add MonoInstallers to its gameObject and set Installers /
//    ScriptableObjectInstallers / NormalInstallers there. ProjectContext.Instance then installs and runs its kernel.
//  - SceneContext: add one to an inactive GameObject of a loaded scene, set Installers, ContractNames,
//    ParentContractNames..., then activate it: its Awake installs and injects every MonoBehaviour of the scene.
//    SceneContext.Create(scene, configure) does exactly this; SceneContext.RegisterScene(name, configure) does it each
//    time a scene of that name is loaded through SceneManager. The static ParentContainers and
//    ExtraBindings(Late)InstallMethod hooks are used once by the next SceneContext that installs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>
    /// Each context builds its own DiContainer, binds itself and the kernel managers, queues the
    /// MonoBehaviours under its roots for injection, runs its installers and then resolves the
    /// container's roots. The project context builds itself on first access of Instance, with the
    /// static container as its parent, and holds the SceneContextRegistry. Each scene context
    /// registers there and takes its parents from the one-shot static hook, from scene contexts
    /// with matching contract names, or else from the project container. A GameObjectContext
    /// installs and resolves under whatever parent container Run is given.
    /// </summary>
    public enum LoadSceneRelationship
    {
        None,
        Child,
        Sibling,
    }

    public static partial class StaticContext
    {
        static DiContainer container;

        public static DiContainer Container => container ??= new DiContainer();
        public static bool HasContainer => container != null;
        public static void Clear() => container = null;
    }

    public abstract partial class Context : MonoBehaviour
    {
        [SerializeField] List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] List<MonoInstaller> _installerPrefabs = new List<MonoInstaller>();
        [SerializeField] List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        readonly List<InstallerBase> normalInstallers = new List<InstallerBase>();
        readonly List<Type> normalInstallerTypes = new List<Type>();

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set => _monoInstallers = value.ToList();
        }

        public IEnumerable<MonoInstaller> InstallerPrefabs
        {
            get => _installerPrefabs;
            set => _installerPrefabs = value.ToList();
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get => _scriptableObjectInstallers;
            set => _scriptableObjectInstallers = value.ToList();
        }

        public IEnumerable<InstallerBase> NormalInstallers
        {
            get => normalInstallers;
            set { normalInstallers.Clear(); normalInstallers.AddRange(value); }
        }

        public IEnumerable<Type> NormalInstallerTypes
        {
            get => normalInstallerTypes;
            set { normalInstallerTypes.Clear(); normalInstallerTypes.AddRange(value); }
        }

        public void AddNormalInstaller(InstallerBase installer) => normalInstallers.Add(installer);
        public void AddNormalInstallerType(Type installerType) => normalInstallerTypes.Add(installerType);

        public abstract DiContainer Container { get; }
        public abstract IEnumerable<GameObject> GetRootGameObjects();

        /// <summary>Binds the context itself and the kernel managers; the kernel component is created at ResolveRoots.</summary>
        protected void InstallZenjectBindings<TKernel>(DiContainer container) where TKernel : MonoKernel
        {
            container.Context = this;
            container.Bind(typeof(Context), GetType()).FromInstance(this);
            container.Bind<InitializableManager>().AsSingle();
            container.Bind<TickableManager>().AsSingle();
            container.Bind<DisposableManager>().AsSingle();
            container.Bind<TKernel>().FromNewComponentOn(gameObject).AsSingle().NonLazy();
        }

        /// <summary>Each installer gets the container injected, then installs: plain, typed, ScriptableObject, Mono, prefab.</summary>
        protected void InstallInstallers()
        {
            foreach (var installer in normalInstallers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var type in normalInstallerTypes) ((IInstaller)Container.Instantiate(type)).InstallBindings();
            foreach (var installer in _scriptableObjectInstallers.Where(i => i != null))
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in _monoInstallers.Where(i => i != null && i.enabled))
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var prefab in _installerPrefabs.Where(i => i != null))
            {
                var clone = Container.CloneInactive(prefab, transform, null, null, out var wasActive);
                var installer = clone.GetComponent<MonoInstaller>();
                Container.Inject(installer);
                installer.InstallBindings();
                if (wasActive) clone.SetActive(true);
            }
        }

        protected void QueueInjectables(IEnumerable<GameObject> roots)
        {
            foreach (var root in roots)
                foreach (var mono in DiContainer.InjectableMonoBehaviours(root))
                    if (!(mono is MonoInstallerBase)) Container.QueueForInject(mono);
        }
    }

    public abstract partial class RunnableContext : Context
    {
        [SerializeField] bool _autoRun = true;

        public bool Initialized { get; private set; }
        public bool autoRun { get => _autoRun; set => _autoRun = value; }

        protected void Initialize()
        {
            if (Initialized) return;
            Initialized = true;
            RunInternal();
        }

        protected abstract void RunInternal();
    }

    public partial class ProjectContext : Context
    {
        static ProjectContext instance;
        DiContainer container;

        /// <summary>Host hook: configures a new ProjectContext (installers...) before it installs.</summary>
        public static Action<ProjectContext> Setup;
        public static event Action PreInstall;
        public static event Action PostInstall;
        public static event Action PreResolve;
        public static event Action PostResolve;

        public static bool HasInstance => instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null) InstantiateAndInitialize();
                return instance;
            }
        }

        public override DiContainer Container => container;
        public override IEnumerable<GameObject> GetRootGameObjects() => new[] { gameObject };

        public void EnsureIsInitialized() { }

        static void InstantiateAndInitialize()
        {
            var go = new GameObject("ProjectContext");
            go.SetActive(false);
            instance = go.AddComponent<ProjectContext>();
            DontDestroyOnLoad(go);
            try
            {
                Setup?.Invoke(instance);
                instance.Install();
            }
            catch
            {
                instance = null;
                DestroyImmediate(go);
                throw;
            }
            go.SetActive(true);
        }

        void Install()
        {
            container = new DiContainer(StaticContext.Container) { DefaultParent = transform };
            container.IsInstalling = true;
            PreInstall?.Invoke();
            InstallZenjectBindings<ProjectKernel>(container);
            container.BindInterfacesAndSelfTo<SceneContextRegistry>().AsSingle();
            QueueInjectables(GetRootGameObjects());
            InstallInstallers();
            PostInstall?.Invoke();
            container.IsInstalling = false;
            PreResolve?.Invoke();
            container.ResolveRoots();
            PostResolve?.Invoke();
        }

        protected virtual void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }

    public partial class SceneContext : RunnableContext
    {
        /// <summary>Used once, by the next SceneContext that installs, then cleared.</summary>
        public static Action<DiContainer> ExtraBindingsEarlyInstallMethod;
        public static Action<DiContainer> ExtraBindingsInstallMethod;
        public static Action<DiContainer> ExtraBindingsLateInstallMethod;
        public static IEnumerable<DiContainer> ParentContainers;

        [SerializeField] List<string> _contractNames = new List<string>();
        [SerializeField] List<string> _parentContractNames = new List<string>();
        [SerializeField] bool _parentNewObjectsUnderSceneContext;

        DiContainer container;
        SceneContextRegistry registry;

        public event Action PreInstall;
        public event Action PostInstall;
        public event Action PreResolve;
        public event Action PostResolve;

        public bool HasResolved { get; private set; }
        public bool HasInstalled { get; private set; }
        /// <summary>
        /// Always false in this stub, whereas Zenject's SceneContext reports whether its container
        /// is running in validation mode.
        /// </summary>
        public bool IsValidating => false;

        public IEnumerable<string> ContractNames
        {
            get => _contractNames;
            set => _contractNames = value?.ToList() ?? new List<string>();
        }

        public IEnumerable<string> ParentContractNames
        {
            get => _parentContractNames;
            set => _parentContractNames = value?.ToList() ?? new List<string>();
        }

        public bool ParentNewObjectsUnderSceneContext
        {
            get => _parentNewObjectsUnderSceneContext;
            set => _parentNewObjectsUnderSceneContext = value;
        }

        public override DiContainer Container => container;

        public override IEnumerable<GameObject> GetRootGameObjects() => gameObject.scene.GetRootGameObjects();

        /// <summary>Host hook: a SceneContext on a new GameObject of the scene, configured, then run by its Awake.</summary>
        public static SceneContext Create(Scene scene, Action<SceneContext> configure = null)
        {
            var go = new GameObject("SceneContext");
            go.SetActive(false);
            if (scene.IsValid()) SceneManager.MoveGameObjectToScene(go, scene);
            var context = go.AddComponent<SceneContext>();
            configure?.Invoke(context);
            go.SetActive(true);
            return context;
        }

        static readonly Dictionary<string, Action<SceneContext>> sceneSetups = new Dictionary<string, Action<SceneContext>>();
        static bool listening;

        /// <summary>
        /// Host hook standing in for a scene file's SceneContext object: each time a scene of this name loads, a
        /// SceneContext is created in it with Create, configured by configure (installers, contracts, the scene's
        /// objects made under context.transform so that they wake after injection).
        /// </summary>
        public static void RegisterScene(string sceneName, Action<SceneContext> configure)
        {
            sceneSetups[sceneName] = configure;
            if (listening) return;
            listening = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (sceneSetups.TryGetValue(scene.name, out var setup)) Create(scene, setup);
            };
        }

        public static void UnregisterScene(string sceneName) => sceneSetups.Remove(sceneName);

        public virtual void Awake()
        {
            if (autoRun) Run();
        }

        public void Run() => Initialize();

        protected override void RunInternal()
        {
            Install();
            Resolve();
        }

        IEnumerable<DiContainer> GetParentContainers()
        {
            if (ParentContainers != null)
            {
                var given = ParentContainers;
                ParentContainers = null;
                return given;
            }
            if (!_parentContractNames.Any()) return new[] { ProjectContext.Instance.Container };
            var parents = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().SceneContexts
                .Where(s => s != this && s.Container != null && s.ContractNames.Intersect(_parentContractNames).Any())
                .Select(s => s.Container).ToList();
            if (parents.Count == 0)
                throw new ZenjectException(
                    $"SceneContext on object {name} of scene {gameObject.scene.name} could not find any scene contexts with contract names '{string.Join(", ", _parentContractNames)}'");
            return parents;
        }

        public void Install()
        {
            if (HasInstalled) throw new ZenjectException("SceneContext installed twice");
            HasInstalled = true;
            registry = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>();
            container = new DiContainer(GetParentContainers());
            container.DefaultParent = _parentNewObjectsUnderSceneContext ? transform : null;
            container.IsInstalling = true;
            registry.Add(this);
            PreInstall?.Invoke();
            InstallZenjectBindings<SceneKernel>(container);
            QueueInjectables(GetRootGameObjects());

            var early = ExtraBindingsEarlyInstallMethod;
            ExtraBindingsEarlyInstallMethod = null;
            early?.Invoke(container);
            var extra = ExtraBindingsInstallMethod;
            ExtraBindingsInstallMethod = null;
            extra?.Invoke(container);

            InstallInstallers();

            var late = ExtraBindingsLateInstallMethod;
            ExtraBindingsLateInstallMethod = null;
            late?.Invoke(container);
            PostInstall?.Invoke();
            container.IsInstalling = false;
        }

        public void Resolve()
        {
            if (HasResolved) throw new ZenjectException("SceneContext resolved twice");
            HasResolved = true;
            PreResolve?.Invoke();
            container.ResolveRoots();
            PostResolve?.Invoke();
        }

        protected virtual void OnDestroy()
        {
            registry?.Remove(this);
        }
    }

    /// <summary>The running scene contexts (kept by the project context), and the scenes they were loaded in.</summary>
    public partial class SceneContextRegistry : IDisposable
    {
        readonly List<SceneContext> contexts = new List<SceneContext>();
        readonly List<Scene> activeScenes = new List<Scene>();

        public SceneContextRegistry()
        {
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        public IEnumerable<SceneContext> SceneContexts => contexts;

        public void Add(SceneContext context)
        {
            contexts.Add(context);
            var scene = context.gameObject.scene;
            if (!activeScenes.Contains(scene)) activeScenes.Add(scene);
        }

        public void Remove(SceneContext context) => contexts.Remove(context);

        void OnSceneUnloaded(Scene scene) => activeScenes.Remove(scene);

        public void Dispose() => SceneManager.sceneUnloaded -= OnSceneUnloaded;

        /// <summary>
        /// The scenes that got a scene context, in the order their first context registered, while they stay loaded.
        /// This is the registry's own list: callers may append to it.
        /// </summary>
        public List<Scene> GetAllActiveScenes() => activeScenes;

        /// <summary>The contexts whose containers descend from this context's container, deepest first.</summary>
        public List<SceneContext> GetAllContextsLoadedByContext(SceneContext context) =>
            contexts.Where(c => c != context && c.Container != null && context.Container != null &&
                                c.Container.AncestorContainers.Contains(context.Container))
                .OrderByDescending(c => c.Container.AncestorContainers.Length)
                .ToList();

        public SceneContext TryGetSceneContextForScene(string name) => contexts.FirstOrDefault(c => c && c.gameObject.scene.name == name);
        public SceneContext TryGetSceneContextForScene(Scene scene) => contexts.FirstOrDefault(c => c && c.gameObject.scene == scene);

        public SceneContext GetSceneContextForScene(string name) =>
            TryGetSceneContextForScene(name) ?? throw new ZenjectException($"Unable to find SceneContext for scene '{name}'");

        public SceneContext GetSceneContextForScene(Scene scene) =>
            TryGetSceneContextForScene(scene) ?? throw new ZenjectException($"Unable to find SceneContext for scene '{scene.name}'");

        public DiContainer TryGetContainerForScene(Scene scene) => TryGetSceneContextForScene(scene)?.Container;
        public DiContainer GetContainerForScene(Scene scene) => GetSceneContextForScene(scene).Container;
    }

    /// <summary>A context for one GameObject (made for FromSubContainerResolve().ByNewPrefab...).</summary>
    public partial class GameObjectContext : RunnableContext
    {
        DiContainer container;

        public override DiContainer Container => container;
        public override IEnumerable<GameObject> GetRootGameObjects() => new[] { gameObject };

        protected override void RunInternal() { }

        internal void Run(DiContainer parent, Action<DiContainer> install)
        {
            container = parent.CreateSubContainer();
            container.DefaultParent = transform;
            InstallZenjectBindings<DefaultGameObjectKernel>(container);
            QueueInjectables(GetRootGameObjects());
            install?.Invoke(container);
            InstallInstallers();
            container.ResolveRoots();
            Initialize();
        }
    }
}
