// Stand-in for the Unity half of Zenject's DiContainer, written for this project from its callers: prefab instances,
// components and ScriptableObjects, created with their dependencies injected before their Awake runs.
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public partial class DiContainer
    {
        /// <summary>The GameObject of the context that owns this container, when there is one.</summary>
        public Context Context { get; internal set; }

        internal GameObject ContextGameObject() =>
            Context != null ? Context.gameObject : throw new ZenjectException("This container has no context GameObject");

        internal static GameObject LoadPrefab(string resourcePath)
        {
            var prefab = Resources.Load<GameObject>(resourcePath);
            if (prefab == null) throw new ZenjectException($"Could not find prefab at resource location '{resourcePath}'");
            return prefab;
        }

        static GameObject PrefabGameObject(Object prefab)
        {
            if (prefab is GameObject go) return go;
            if (prefab is Component c) return c.gameObject;
            throw new ZenjectException($"Expected a GameObject or Component as prefab, found '{prefab?.GetType().Name ?? "null"}'");
        }

        /// <summary>
        /// Clones the prefab while it is inactive, so the clone's Awake/OnEnable wait until it is injected and
        /// activated by the caller (when wasActive says so).
        /// </summary>
        internal GameObject CloneInactive(Object prefab, Transform parent, Vector3? position, Quaternion? rotation, out bool wasActive)
        {
            var source = PrefabGameObject(prefab);
            wasActive = source.activeSelf;
            if (wasActive) source.SetActive(false);
            GameObject clone;
            try
            {
                parent = parent != null ? parent : DefaultParent;
                clone = position.HasValue
                    ? (GameObject)Object.Instantiate(source, position.Value, rotation ?? Quaternion.identity, parent)
                    : (GameObject)Object.Instantiate(source, parent);
            }
            finally
            {
                if (wasActive) source.SetActive(true);
            }
            return InContextScene(clone);
        }

        /// <summary>A new object left without a parent belongs to the scene of this container's context, not to the active
        /// scene: what the project context makes outlives the scenes that load after it.</summary>
        GameObject InContextScene(GameObject go)
        {
            if (go.transform.parent == null && Context != null) UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(go, Context.gameObject.scene);
            return go;
        }

        /// <summary>MonoBehaviours under the object, children before parents, leaving out nested GameObjectContexts.</summary>
        internal static List<MonoBehaviour> InjectableMonoBehaviours(GameObject root)
        {
            var result = new List<MonoBehaviour>();
            Collect(root, result, true);
            return result;
        }

        static void Collect(GameObject go, List<MonoBehaviour> result, bool isRoot)
        {
            if (!isRoot && go.GetComponent<GameObjectContext>() != null) return;
            var t = go.transform;
            for (var i = 0; i < t.childCount; i++) Collect(t.GetChild(i).gameObject, result, false);
            result.AddRange(go.GetComponents<MonoBehaviour>().Where(m => m != null && !(m is Context)));
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var mono in InjectableMonoBehaviours(gameObject)) Inject(mono);
        }

        public T InjectGameObjectForComponent<T>(GameObject gameObject) where T : Component =>
            (T)InjectGameObjectForComponent(gameObject, typeof(T), null);

        public T InjectGameObjectForComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component =>
            (T)InjectGameObjectForComponent(gameObject, typeof(T), extraArgs);

        public object InjectGameObjectForComponent(GameObject gameObject, Type componentType, IEnumerable<object> extraArgs) =>
            InjectForComponent(gameObject, componentType, ToArgs(extraArgs));

        object InjectForComponent(GameObject gameObject, Type componentType, List<TypeValuePair> args)
        {
            var component = gameObject.GetComponentInChildren(componentType, true);
            if (component == null)
                throw new ZenjectException($"Could not find component with type '{componentType.PrettyName()}' on prefab '{gameObject.name}'");
            foreach (var mono in InjectableMonoBehaviours(gameObject))
            {
                if (ReferenceEquals(mono, component)) InjectExplicit(mono, mono.GetType(), args, null);
                else Inject(mono);
            }
            return component;
        }

        // --- Prefabs ----------------------------------------------------------------------------------------------

        GameObject InstantiatePrefabInternal(Object prefab, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var clone = CloneInactive(prefab, parent, position, rotation, out var wasActive);
            InjectGameObject(clone);
            if (wasActive) clone.SetActive(true);
            return clone;
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefabInternal(prefab, null, null, null);
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) => InstantiatePrefabInternal(prefab, parentTransform, null, null);
        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            InstantiatePrefabInternal(prefab, parentTransform, position, rotation);

        public GameObject InstantiatePrefabResource(string resourcePath) => InstantiatePrefab(LoadPrefab(resourcePath));
        public GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform) =>
            InstantiatePrefab(LoadPrefab(resourcePath), parentTransform);
        public GameObject InstantiatePrefabResource(string resourcePath, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            InstantiatePrefab(LoadPrefab(resourcePath), position, rotation, parentTransform);

        object InstantiatePrefabForComponentInternal(Type type, Object prefab, Transform parent, Vector3? position, Quaternion? rotation,
            List<TypeValuePair> args, string name = null)
        {
            var clone = CloneInactive(prefab, parent, position, rotation, out var wasActive);
            if (name != null) clone.name = name;
            var component = InjectForComponent(clone, type, args);
            if (wasActive) clone.SetActive(true);
            return component;
        }

        internal object InstantiatePrefabForComponentExplicit(Type type, Object prefab, BindInfo info, InjectContext ctx,
            List<TypeValuePair> args = null) =>
            InstantiatePrefabForComponentInternal(type, prefab, info?.ParentGetter?.Invoke(ctx), null, null,
                new List<TypeValuePair>(args ?? info?.Arguments ?? new List<TypeValuePair>()), info?.GameObjectName);

        public T InstantiatePrefabForComponent<T>(Object prefab) => InstantiatePrefabForComponent<T>(prefab, null, (IEnumerable<object>)null);
        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs) =>
            InstantiatePrefabForComponent<T>(prefab, null, extraArgs);
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) =>
            InstantiatePrefabForComponent<T>(prefab, parentTransform, (IEnumerable<object>)null);
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)InstantiatePrefabForComponentInternal(typeof(T), prefab, parentTransform, null, null, ToArgs(extraArgs));
        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            InstantiatePrefabForComponent<T>(prefab, position, rotation, parentTransform, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)InstantiatePrefabForComponentInternal(typeof(T), prefab, parentTransform, position, rotation, ToArgs(extraArgs));
        public object InstantiatePrefabForComponent(Type concreteType, Object prefab, Transform parentTransform, IEnumerable<object> extraArgs) =>
            InstantiatePrefabForComponentInternal(concreteType, prefab, parentTransform, null, null, ToArgs(extraArgs));

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath) => InstantiatePrefabForComponent<T>(LoadPrefab(resourcePath));
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, IEnumerable<object> extraArgs) =>
            InstantiatePrefabForComponent<T>(LoadPrefab(resourcePath), extraArgs);
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, Transform parentTransform) =>
            InstantiatePrefabForComponent<T>(LoadPrefab(resourcePath), parentTransform);
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, Transform parentTransform, IEnumerable<object> extraArgs) =>
            InstantiatePrefabForComponent<T>(LoadPrefab(resourcePath), parentTransform, extraArgs);
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            InstantiatePrefabForComponent<T>(LoadPrefab(resourcePath), position, rotation, parentTransform);

        // --- Components -------------------------------------------------------------------------------------------

        public TContract InstantiateComponent<TContract>(GameObject gameObject) where TContract : Component =>
            (TContract)InstantiateComponent(typeof(TContract), gameObject, null);
        public TContract InstantiateComponent<TContract>(GameObject gameObject, IEnumerable<object> extraArgs) where TContract : Component =>
            (TContract)InstantiateComponent(typeof(TContract), gameObject, extraArgs);
        public Component InstantiateComponent(Type componentType, GameObject gameObject) => InstantiateComponent(componentType, gameObject, null);

        public Component InstantiateComponent(Type componentType, GameObject gameObject, IEnumerable<object> extraArgs)
        {
            var component = gameObject.AddComponent(componentType);
            if (component is MonoBehaviour) InjectExplicit(component, componentType, ToArgs(extraArgs), null);
            return component;
        }

        public GameObject CreateEmptyGameObject(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(DefaultParent, false);
            return InContextScene(go);
        }

        public T InstantiateComponentOnNewGameObject<T>() where T : Component => InstantiateComponentOnNewGameObject<T>(typeof(T).Name, null);
        public T InstantiateComponentOnNewGameObject<T>(string gameObjectName) where T : Component => InstantiateComponentOnNewGameObject<T>(gameObjectName, null);
        public T InstantiateComponentOnNewGameObject<T>(IEnumerable<object> extraArgs) where T : Component =>
            InstantiateComponentOnNewGameObject<T>(typeof(T).Name, extraArgs);
        public T InstantiateComponentOnNewGameObject<T>(string gameObjectName, IEnumerable<object> extraArgs) where T : Component =>
            InstantiateComponent<T>(CreateEmptyGameObject(gameObjectName), extraArgs);

        internal object NewComponentOnNewGameObject(Type type, BindInfo info, InjectContext ctx, List<TypeValuePair> args = null)
        {
            var go = new GameObject(info?.GameObjectName ?? type.Name);
            go.transform.SetParent(info?.ParentGetter?.Invoke(ctx) ?? DefaultParent, false);
            return InstantiateComponent(type, InContextScene(go), args ?? info?.Arguments);
        }

        internal object NewComponentOnNewPrefab(Type type, Object prefab, BindInfo info, InjectContext ctx)
        {
            var clone = CloneInactive(prefab, info?.ParentGetter?.Invoke(ctx), null, null, out var wasActive);
            if (info?.GameObjectName != null) clone.name = info.GameObjectName;
            InjectGameObject(clone);
            var component = InstantiateComponent(type, clone, info?.Arguments);
            if (wasActive) clone.SetActive(true);
            return component;
        }

        /// <summary>Components of the type in the scenes of this container's context (every loaded scene without one).</summary>
        internal IEnumerable<Component> ComponentsInHierarchy(Type type, bool includeInactive)
        {
            var found = Object.FindObjectsOfType(type, includeInactive).OfType<Component>();
            if (Context is SceneContext sceneContext)
            {
                var scene = sceneContext.gameObject.scene;
                found = found.Where(c => c.gameObject.scene == scene);
            }
            return found.ToList();
        }

        // --- ScriptableObjects ------------------------------------------------------------------------------------

        public T InstantiateScriptableObjectResource<T>(string resourcePath) where T : ScriptableObject =>
            (T)InstantiateScriptableObjectResource(typeof(T), resourcePath, null);
        public T InstantiateScriptableObjectResource<T>(string resourcePath, IEnumerable<object> extraArgs) where T : ScriptableObject =>
            (T)InstantiateScriptableObjectResource(typeof(T), resourcePath, extraArgs);
        public object InstantiateScriptableObjectResource(Type scriptableObjectType, string resourcePath) =>
            InstantiateScriptableObjectResource(scriptableObjectType, resourcePath, null);
        public object InstantiateScriptableObjectResource(Type scriptableObjectType, string resourcePath, IEnumerable<object> extraArgs)
        {
            var asset = Resources.Load(resourcePath, scriptableObjectType);
            if (asset == null) throw new ZenjectException($"Could not find ScriptableObject '{scriptableObjectType.PrettyName()}' at resource location '{resourcePath}'");
            var copy = Object.Instantiate(asset);
            InjectExplicit(copy, copy.GetType(), ToArgs(extraArgs), null);
            return copy;
        }

        /// <summary>A new prefab instance carrying a GameObjectContext whose container is a child of this one.</summary>
        internal DiContainer NewPrefabSubContainer(Object prefab, BindInfo info, InjectContext ctx, Action<DiContainer> install)
        {
            var clone = CloneInactive(prefab, info?.ParentGetter?.Invoke(ctx), null, null, out var wasActive);
            if (info?.GameObjectName != null) clone.name = info.GameObjectName;
            var context = clone.GetComponent<GameObjectContext>() ?? clone.AddComponent<GameObjectContext>();
            context.Run(this, install);
            if (wasActive) clone.SetActive(true);
            return context.Container;
        }
    }
}
