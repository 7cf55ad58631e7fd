using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using TalreLin.SceneFieldUtility;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    /// <summary>
    /// <see cref="ISceneContextLoader.LoadSceneAsync(string, LoadSceneMode, LoadSceneRelationship, Action{DiContainer}, Action{DiContainer})"/>
    /// </summary>
    public static class ISceneContextLoaderExtensions
    {
        public static UniTask<ISceneContextLoader> LoadSceneAsync(this ISceneContextLoader self, string scene,
            LoadSceneMode mode,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null) =>
            self.LoadSceneAsync(scene, new LoadSceneParameters(mode), relationship,
                extraBindings, extraBindingsLate);

        /// <summary>
        /// Loads a scene into the container of an ancestor. If the ancestor is the current scene context,
        /// the call is equivalent to a call to <see cref="ISceneContextLoader.LoadSceneAsync(string, LoadSceneMode, LoadSceneRelationship, Action{DiContainer}, Action{DiContainer})"/>
        /// </summary>
        /// <param name="ancestorContractOrSceneName">Name of the containing ancestor scene</param>
        /// <param name="sceneName">Name of the scene you want to load</param>
        /// <param name="parameters">Additive or single load etc</param>
        /// <param name="relationship">Load before or after another scene is loaded</param>
        /// <param name="extraBindings">Pre-install extra bindings to new scene</param>
        /// <param name="extraBindingsLate">Post-install extra bindings to new scene</param>
        /// <param name="customOperation">Custom operation to perform on the scene load AsyncOperation</param>
        /// <exception cref="InvalidOperationException"></exception>
        public static UniTask LoadSceneInAncestorContext(this ISceneContextLoader self,
            string ancestorContractOrSceneName,
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null)
        {
            // The current context is tested first, so a name or contract matching it loads here
            // without searching ancestors; otherwise the first matching ancestor in registry order
            // wins.
            var ancestorScene = IsAncestorOrContractScene(self.Context, ancestorContractOrSceneName)
                ? self.Context
                : self.Context
                    .GetAncestorContexts(self.Registry)
                    .FirstOrDefault(s => s.IsAncestorOrContractScene(ancestorContractOrSceneName));

            // Unity objects overload the boolean test, so this also catches a context that has
            // been destroyed, not only a missing match.
            if (!ancestorScene)
                throw new InvalidOperationException(
                    $"Scene {self.Context.gameObject.scene} has no ancestor with contract {ancestorContractOrSceneName}");

            // The load is delegated to the ancestor's own loader so the new scene is parented to
            // that ancestor's container, not to this one.
            var ancestorLoader = ancestorScene.Container.Resolve<ISceneContextLoader>();
            return ancestorLoader.LoadSceneAsync(sceneName, parameters, relationship, extraBindings,
                extraBindingsLate, customOperation);
        }

        static bool IsAncestorOrContractScene(this SceneContext a, string ancestorContractOrSceneName) =>
            a.gameObject.scene.name == ancestorContractOrSceneName ||
            a.ContractNames.Contains(ancestorContractOrSceneName);

        public static UniTask LoadSceneInAncestorContext(this ISceneContextLoader self,
            string ancestorContractOrSceneName,
            string sceneName,
            LoadSceneMode mode,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null) =>
            self.LoadSceneInAncestorContext(ancestorContractOrSceneName, sceneName, new LoadSceneParameters(mode),
                relationship,
                extraBindings, extraBindingsLate, customOperation);

        public static bool IsLoaded(this ISceneContextLoader self, string scene)
        {
            // Lookup is by name, so this reports on the first loaded scene with that name,
            // whichever context loaded it.
            var sceneInstance = SceneManager.GetSceneByName(scene);
            return sceneInstance.isLoaded;
        }

        /// <summary>
        /// If you load in a scene that can back out to another scene, use this method to load the scene.
        /// You'll need to setup a SceneContextMonoLoader in the scene you're coming from to handle repopulating the
        /// sceneContextLoader.
        /// </summary>
        public static UniTask LoadSceneAsyncWithEscape(this ISceneContextLoader self,
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            SceneContextMonoLoader.Settings escapeSettings = null
        ) =>
            self.LoadSceneAsync(sceneName, parameters, relationship,
                self.InjectEscapeSettings(extraBindings, escapeSettings),
                extraBindingsLate);

        /// <summary>
        /// Like LoadSceneInAncestorContext() but you can specify an escape scene context to return to.
        /// </summary>
        /// <param name="escapeSettings">Null to automatically build them from scene context creation</param>
        /// <exception cref="InvalidOperationException"></exception>
        public static UniTask LoadSceneInAncestorContextWithEscape(this ISceneContextLoader self,
            string ancestorContractOrSceneName,
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null,
            SceneContextMonoLoader.Settings escapeSettings = null)
        {
            return self.LoadSceneInAncestorContext(ancestorContractOrSceneName, sceneName, parameters, relationship,
                self.InjectEscapeSettings(extraBindings, escapeSettings),
                extraBindingsLate, customOperation);
        }

        static Action<DiContainer> InjectEscapeSettings(this ISceneContextLoader self,
            Action<DiContainer> extraBindings, SceneContextMonoLoader.Settings escapeSettings)
        {
            // With no settings given, the default returns to the scene this loader lives in,
            // loaded as a single scene and as a sibling.
            escapeSettings = escapeSettings ?? new SceneContextMonoLoader.Settings
            {
                sceneToLoad = new SceneField(self.Context.gameObject.scene.name),
                parameters = new LoadSceneParameters(LoadSceneMode.Single),
                relationship = LoadSceneRelationship.Sibling
            };
            // The escape settings are bound before the caller's extra bindings run, so those
            // bindings can already resolve them.
            return container =>
            {
                container.BindInstance(escapeSettings);
                extraBindings?.Invoke(container);
            };
        }

        public static async UniTask LoadSceneChainAsync(this ISceneContextLoader self,
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null)
        {
            // This stays null until the loader reports its operation; the check below assumes the
            // callback has run by the time the load task finishes.
            AsyncOperation asyncOperation = null;
            await self.LoadSceneAsync(sceneName, parameters, relationship,
                extraBindings, extraBindingsLate, operation =>
                {
                    asyncOperation = operation;
                    customOperation?.Invoke(operation);
                });
            // Two end-of-frame waits give the new scene's context time to install and its loaders
            // time to start before they are inspected.
            await UniTask.WaitForEndOfFrame();
            await UniTask.WaitForEndOfFrame();

            // Loaders are only awaited when the scene has actually activated; a load held back by
            // allowSceneActivation returns without waiting.
            if (asyncOperation.allowSceneActivation && asyncOperation.isDone)
            {
                // Only loaders with a positive LoadOnEvent are awaited, and the chain finishes
                // when every one of them reports IsLoaded.
                await UniTask.WhenAll(self.Registry.GetSceneContextForScene(sceneName).Container
                    .ResolveAll<SceneContextMonoLoader>().Where(loader => loader.LoadOnEvent > 0).Select(loader =>
                        UniTask.WaitUntil(() => loader.IsLoaded)));
            }
        }
    }
}
