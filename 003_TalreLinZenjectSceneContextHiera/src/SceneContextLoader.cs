/*
 * Loads Unity scenes so that the new scene's Zenject SceneContext gets a chosen parent container.
 * LoadSceneAsync first picks the context whose loaded scenes may be cleared, and Settings may then
 * override the relationship. It then writes the parent containers and extra install callbacks into
 * SceneContext's static fields, clears the old scenes and starts the Unity load. The statics must
 * be set before the load, or the new context would install without them. After loading it waits a
 * few frames and returns the loader resolved from the new scene's container.
 */
namespace TalreLin.Zenject.SceneContextHierarchy
{
    using System;
    using System.Collections.Generic;
    using Cysharp.Threading.Tasks;
    using ModestTree;
    using SceneFieldUtility;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using global::Zenject;

    public class SceneContextLoader : ISceneContextLoader
    {
        /// <summary>
        /// Never null: the constructor falls back to an empty Settings, whose map stays empty
        /// because Unity never deserializes it.
        /// </summary>
        private readonly Settings settings;

        /// <summary>
        /// Null when no SceneContext can be injected, such as when loading from ProjectContext;
        /// Child then loads with no parent containers.
        /// </summary>
        public SceneContext Context { get; }
        public SceneContextRegistry Registry { get; }

        public SceneContextLoader(
            [InjectOptional] SceneContext context,
            SceneContextRegistry registry,
            Settings settings = null)
        {
            Context = context;
            Registry = registry;
            this.settings = settings ?? new Settings();
        }

        /// <summary>
        /// Inspector-editable scene list; the lookup map is rebuilt from it after each
        /// deserialization.
        /// </summary>
        [Serializable]
        public class Settings : ISerializationCallbackReceiver
        {
            [Serializable]
            public class SceneSettings
            {
                public SceneField scene;
                public string contract;
                public string parentContract;
            }

            [SerializeField]
            public List<SceneSettings> scenes = new List<SceneSettings>();

            /// <summary>
            /// Keyed by each entry's scene field used as a string, and a later duplicate entry
            /// overwrites an earlier one. Unity does not serialize this dictionary, so it holds
            /// nothing until OnAfterDeserialize fills it.
            /// </summary>
            private Dictionary<string, SceneSettings> sceneSettingsMap = new Dictionary<string, SceneSettings>();

            /// <summary>
            /// False for unlisted scenes and for entries whose parentContract is null or empty.
            /// </summary>
            public bool HasParentContract(string scene)
            {
                return sceneSettingsMap.TryGetValue(scene, out var sceneSettings) &&
                    !string.IsNullOrEmpty(sceneSettings.parentContract);
            }

            public Scene GetSceneWithContract(string scene)
            {
                return sceneSettingsMap.TryGetValue(scene, out var sceneSettings)
                    ? sceneSettings.scene.Scene
                    : new Scene();
            }

            public void OnBeforeSerialize()
            {
            }

            public void OnAfterDeserialize()
            {
                // Replaces null fields, then rebuilds the map from scratch so that removed entries
                // do not linger.
                scenes ??= new List<SceneSettings>();
                sceneSettingsMap ??= new Dictionary<string, SceneSettings>();

                sceneSettingsMap.Clear();
                foreach (var sceneSettings in scenes)
                {
                    sceneSettingsMap[sceneSettings.scene] = sceneSettings;
                }
            }
        }

        /// <summary>
        /// The returned loader belongs to the new scene, so further loads can be chained relative
        /// to it.
        /// </summary>
        public async UniTask<ISceneContextLoader> LoadSceneAsync(
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null)
        {
            var mode = parameters.loadSceneMode;

            SceneContext contextToClean;
            // Chosen from the caller's relationship before any Settings override. Child clears
            // this context's loaded scenes, Sibling clears its parent's, and None clears nothing.
            switch (relationship)
            {
                case LoadSceneRelationship.Child:
                    contextToClean = Context;
                    break;

                case LoadSceneRelationship.Sibling:
                    contextToClean = Context.GetParentContext(Registry);
                    break;

                case LoadSceneRelationship.None:
                    contextToClean = null;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(relationship));
            }

            // Set before anything is unloaded or loaded, so the next SceneContext to install picks
            // these values up.
            PrepareForLoadScene(GetLoadSceneRelationshipPatch(sceneName, relationship), extraBindings, extraBindingsLate);
            await CleanContext(mode, contextToClean);
            await UniTask.WaitForEndOfFrame();

            // contextToClean could have been destroyed by CleanContext already
            parameters.loadSceneMode = contextToClean ? LoadSceneMode.Additive : mode;
            // Example: Child in Single mode unloads this context's child scenes, then loads
            // additively so the context's own scene stays. With None, the caller's mode is used
            // unchanged.
            var operation = SceneManager.LoadSceneAsync(sceneName, parameters);
            // Gives the caller the operation, for example to read its progress, before it is
            // awaited.
            customOperation?.Invoke(operation);
            await operation;

            await UniTask.Yield();
            // Zenject uses coroutines for Awake and Start.
            // Thus we need extra yields to ensure that everything is awaken and started.
            await UniTask.Yield();
            await UniTask.Yield();

            // Looked up by name, so the new scene's container must bind SceneContextLoader or the
            // resolve fails.
            var loadedContext = Registry.GetContainerForScene(SceneManager.GetSceneByName(sceneName))
                .Resolve<SceneContextLoader>();

            return loadedContext;
        }

        public async UniTask UnloadSceneAsync(string sceneName)
        {
            await SceneManager.UnloadSceneAsync(sceneName);
        }

        public async UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            await SceneManager.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }

        /// <summary>
        /// Any scene with a parentContract in Settings becomes None, which leaves it without parent
        /// containers; other scenes keep the caller's relationship.
        /// </summary>
        private LoadSceneRelationship GetLoadSceneRelationshipPatch(string scene,
            LoadSceneRelationship relationship)
        {
            return this.settings.HasParentContract(scene) ? LoadSceneRelationship.None : relationship;
        }

        private void PrepareForLoadScene(
            LoadSceneRelationship containerMode,
            Action<DiContainer> extraBindings,
            Action<DiContainer> extraBindingsLate)
        {
            switch (containerMode)
            {
                case LoadSceneRelationship.None:
                    SceneContext.ParentContainers = null;
                    break;

                case LoadSceneRelationship.Child:
                    // Loading from a place with no SceneContext falls back to no parents instead
                    // of failing.
                    SceneContext.ParentContainers = Context == null || Context.Container == null ? null : new[] { Context.Container };
                    break;

                default:
                    // Only Sibling gets here: the new scene shares this context's parents, so both
                    // contexts sit at the same level.
                    Assert.IsNotNull(Context.Container,
                        "Cannot use LoadSceneRelationship.Sibling when loading scenes from ProjectContext");
                    Assert.IsEqual(containerMode, LoadSceneRelationship.Sibling);
                    SceneContext.ParentContainers = Context.Container.ParentContainers;
                    break;
            }

            // Assigned even when null, which clears callbacks left over from an earlier load.
            SceneContext.ExtraBindingsInstallMethod = extraBindings;
            SceneContext.ExtraBindingsLateInstallMethod = extraBindingsLate;
        }

        /// <summary>
        /// With a null or destroyed context this does nothing. Single mode unloads, one at a time,
        /// every scene that context loaded; the context itself stays, as the parent of what loads
        /// next.
        /// </summary>
        private async UniTask CleanContext(LoadSceneMode mode, SceneContext containerContext)
        {
            if (containerContext)
            {
                switch (mode)
                {
                    case LoadSceneMode.Single:
                        foreach (var ctx in this.Registry.GetAllContextsLoadedByContext(containerContext))
                        {
                            await SceneManager.UnloadSceneAsync(ctx.gameObject.scene);
                        }
                        break;

                    case LoadSceneMode.Additive:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
                }

                // Makes sure the kept context's own scene is in the list from GetAllActiveScenes,
                // appending it once if it is missing.
                var sceneOrder = this.Registry.GetAllActiveScenes();
                if (!sceneOrder.Contains(containerContext.gameObject.scene))
                {
                    sceneOrder.Add(containerContext.gameObject.scene);
                }
            }
        }
    }
}
