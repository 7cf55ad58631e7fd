/*
 * Starts a configured scene load at Awake, at Start, when Escape is released, or on an explicit
 * call. Every trigger runs LoadAsync. It skips work while a load is running or when the target
 * scene is already open. Otherwise it awaits the optional animation, the transition intro, the
 * load through the injected loader, and then the outro. Configuration comes from Settings, which
 * is either injected or serialized in the inspector.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public class SceneContextMonoLoader : MonoBehaviour
    {
        [Inject] private ISceneContextLoader loader;
        [Inject] private Transitions.ITransitioner transitioner;
        [Inject(Optional = true)] [SerializeField] private Settings settings;
        [Inject(Optional = true)] private ISceneLoaderAnimation loaderAnimation;
        /// <summary>
        /// Stops LoadAsync runs from overlapping. It is set before the first await and cleared on
        /// both the early-return path and the normal exit.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Becomes true only after the load and its outro finish without an exception, and it is
        /// never reset.
        /// </summary>
        public bool IsLoaded { get; private set; }
        public LoadEvent LoadOnEvent { get => settings.loadOnEvent; set => settings.loadOnEvent = value; }
        public SceneField SceneToLoad => settings.sceneToLoad;
        public LoadSceneParameters Parameters => settings.parameters;
        public LoadSceneRelationship Relationship => settings.relationship;
        public string AncestorContextContractOrSceneName => settings.ancestorContextContractOrSceneName;

        private void Awake()
        {
            if (settings.loadOnEvent == LoadEvent.Awake) Load();
        }

        private void Start()
        {
            if (settings.loadOnEvent == LoadEvent.Start) Load();
        }

        private void Update()
        {
            // Reacting to key release means one press starts one load. Further presses during that
            // load stop at the isLoading guard.
            if (LoadOnEvent == LoadEvent.Escape && Input.GetKeyUp(KeyCode.Escape)) LoadAsync();
        }

        /// <summary>
        /// Starts LoadAsync without awaiting it, so this returns before the scene has finished
        /// loading.
        /// </summary>
        public void Load()
        {
            LoadAsync();
        }

        public async UniTask LoadAsync()
        {
            if (isLoading) return;
            
            isLoading = true;
            
            // A scene already open under this name counts as done: a warning is logged and
            // IsLoaded is left unchanged.
            if (SceneManager.GetSceneByName(SceneToLoad).isLoaded)
            {
                Debug.LogWarning($"Scene {SceneToLoad} already loaded, skipping load");
                isLoading = false;
                return;
            }
            try
            {
                if (loaderAnimation != null) await loaderAnimation.Animate();
                
                if (settings.transitionEnabled) await transitioner.Intro();
                // With an empty ancestor name, the load goes through the injected loader directly.
                // Otherwise LoadSceneInAncestorContext receives that contract or scene name.
                if (string.IsNullOrEmpty(AncestorContextContractOrSceneName))
                {
                    await loader.LoadSceneAsync(SceneToLoad, Parameters, Relationship, settings.extraBindings);
                }
                else
                {
                    await loader.LoadSceneInAncestorContext(AncestorContextContractOrSceneName, SceneToLoad, Parameters, Relationship, settings.extraBindings);
                }
                if (settings.transitionEnabled) await transitioner.Outro();
                IsLoaded = true;
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed. The outro is then skipped, IsLoaded keeps its
                // value, and isLoading is still cleared below.
                Debug.LogException(e);
            }

            isLoading = false;
        }

        [Serializable]
        public class Settings
        {
            [SerializeField] public bool transitionEnabled;
            [SerializeField] public LoadEvent loadOnEvent = LoadEvent.None;
            [SerializeField] public SceneField sceneToLoad;
            /// <summary>
            /// Defaults to Child, unlike the None default in ISceneContextLoader.LoadSceneAsync.
            /// </summary>
            [SerializeField] public LoadSceneRelationship relationship = LoadSceneRelationship.Child;
            [SerializeField] public LoadSceneParameters parameters;
            [SerializeField] public string ancestorContextContractOrSceneName;
            public Action<DiContainer> extraBindings;
        }

        public enum LoadEvent
        {
            None,
            Awake,
            Start,
            Escape
        }
    }
}
