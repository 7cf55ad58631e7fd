// Part of the stand-in for the Unity engine (its native object, lifecycle and destroy machinery), written for this project
// from its callers: which objects live, which MonoBehaviour messages run when, and end-of-frame destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static partial class Engine
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        internal static int MainThreadId = -1;
        internal static int Suspended;

        internal static SceneData ActiveSceneData => SceneManager.ActiveData;
        internal static IEnumerable<GameObject> AllGameObjects() => s_GameObjects.Where(g => !g.m_Destroyed).ToArray();
        internal static IEnumerable<MonoBehaviour> Behaviours() => s_Behaviours.ToArray();

        internal static void RegisterGameObject(GameObject go)
        {
            if (Resources.LoadingAsset) { go.m_IsAsset = true; return; }
            go.m_Scene = ActiveSceneData;
            s_GameObjects.Add(go);
        }

        internal static void RegisterScriptableObject(ScriptableObject so) { lock (s_ScriptableObjects) s_ScriptableObjects.Add(so); }

        internal static int RootIndex(Transform t) => s_GameObjects.Where(g => g.m_Transform.m_Parent == null && g.m_Scene == t.m_GameObject.m_Scene).ToList().IndexOf(t.m_GameObject);

        static readonly List<(GameObject, Type)> s_Adding = new List<(GameObject, Type)>();

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go, new RectTransform());
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"Cannot add component of type '{type}'");
                return null;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogWarning($"The component {type.Name} can't be added because {go.name} already contains the same component.");
                return null;
            }
            // A requirement met by a component being added on the same object (two components that
            // require each other) adds nothing more.
            s_Adding.Add((go, type));
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && !t.IsAbstract && !t.IsInterface && go.GetComponent(t) == null
                        && !s_Adding.Exists(a => a.Item1 == go && t.IsAssignableFrom(a.Item2))) AddComponent(go, t);
            s_Adding.Remove((go, type));
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && Suspended == 0 && go.activeInHierarchy)
            {
                Awake(mb);
                if (mb.m_Enabled && mb.IsAlive && go.activeInHierarchy && !mb.m_EnabledCalled) Enable(mb);
            }
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && !go.m_IsAsset) s_Behaviours.Add(mb);
        }

        internal static void ReplaceTransform(GameObject go, Transform nt)
        {
            var old = go.m_Transform;
            nt.m_GameObject = go;
            nt.CopyFrom(old);
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (var ch in old.m_Children) { ch.m_Parent = nt; nt.m_Children.Add(ch); }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = nt;
            go.m_Transform = nt;
            old.m_Destroyed = true;
        }

        internal static void Awake(MonoBehaviour mb) { mb.m_Awoken = true; Messages.Send(mb, "Awake"); }
        internal static void Enable(MonoBehaviour mb) { mb.m_EnabledCalled = true; Messages.Send(mb, "OnEnable"); }
        internal static void Disable(MonoBehaviour mb) { mb.m_EnabledCalled = false; Messages.Send(mb, "OnDisable"); }

        static List<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                // The object switched itself off still has its subtree switched off with it.
                if (activeOnly && !g.m_ActiveSelf && g != go) return;
                list.Add(g);
                foreach (var c in g.m_Transform.m_Children.ToArray()) Walk(c.m_GameObject);
            }
            Walk(go);
            return list;
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive)
        {
            if (Suspended > 0 || go.m_IsAsset) return;
            foreach (var g in Subtree(go, true))
            {
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!mb.IsAlive) continue;
                    if (nowActive)
                    {
                        if (!g.activeInHierarchy) break;
                        if (!mb.m_Awoken) Awake(mb);
                        if (mb.m_Enabled && !mb.m_EnabledCalled && mb.IsAlive && g.activeInHierarchy) Enable(mb);
                    }
                    else
                    {
                        if (mb.m_EnabledCalled) Disable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void OnEnabledChanged(MonoBehaviour mb, bool value)
        {
            if (Suspended > 0) return;
            if (value) { if (!mb.m_Awoken) Awake(mb); if (!mb.m_EnabledCalled) Enable(mb); }
            else if (mb.m_EnabledCalled) Disable(mb);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            lock (s_PendingDestroy) s_PendingDestroy.Add((obj, t > 0 ? Time.time + t : -1f));
        }

        /// <summary>Runs the destroys that are due: at the end of the frame, or once the delay given to Destroy has passed.</summary>
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due;
                lock (s_PendingDestroy)
                {
                    due = s_PendingDestroy.Where(p => p.time < 0 || p.time <= Time.time).Select(p => p.obj).ToList();
                    s_PendingDestroy.RemoveAll(p => p.time < 0 || p.time <= Time.time);
                }
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = Subtree(go, false);
                    if (go.activeInHierarchy)
                        foreach (var g in Subtree(go, true))
                            foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                                if (mb.m_EnabledCalled && !mb.m_Destroyed) Disable(mb);
                    foreach (var g in all)
                        foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                        {
                            Coroutines.StopAll(mb);
                            Coroutines.CancelInvoke(mb, null);
                            if (mb.m_Awoken && !mb.m_Destroyed) { mb.m_Awoken = false; Messages.Send(mb, "OnDestroy"); }
                        }
                    var parent = go.m_Transform.m_Parent;
                    if (parent != null) parent.m_Children.Remove(go.m_Transform);
                    foreach (var g in all)
                    {
                        foreach (var c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour m) s_Behaviours.Remove(m); }
                        g.m_Destroyed = true;
                        s_GameObjects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        if (b.m_EnabledCalled) Disable(b);
                        Coroutines.StopAll(b);
                        Coroutines.CancelInvoke(b, null);
                        if (b.m_Awoken) { b.m_Awoken = false; Messages.Send(b, "OnDestroy"); }
                        s_Behaviours.Remove(b);
                    }
                    c.m_GameObject?.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable");
                    Messages.Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    lock (s_ScriptableObjects) s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_Scene = SceneManager.DontDestroyData;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                lock (s_ScriptableObjects) return s_ScriptableObjects.Where(s => s.IsAlive && type.IsInstanceOfType(s)).ToArray();
            }
            var gos = s_GameObjects.Where(g => !g.m_Destroyed && (includeInactive || g.activeInHierarchy)).ToArray();
            // Asking for Object gives only the live GameObjects here, not their components,
            // ScriptableObjects or assets. In Unity, a search for Object returns every loaded
            // object of any kind.
            if (type == typeof(GameObject) || type == typeof(Object)) return gos;
            return gos.SelectMany(g => g.m_Components.Where(c => c.IsAlive && type.IsInstanceOfType(c))).ToArray();
        }

        internal static void AddOperation(AsyncOperation op) { lock (s_Operations) s_Operations.Add(op); }

        /// <summary>Completes the async operations that are finished (scene loads, resource requests, web requests).</summary>
        internal static void ProcessOperations()
        {
            AsyncOperation[] ops;
            lock (s_Operations) ops = s_Operations.ToArray();
            foreach (var op in ops)
            {
                bool done;
                try { done = op.TryComplete(); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (!done) continue;
                lock (s_Operations) s_Operations.Remove(op);
                try { op.Finish(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void StartBehaviours()
        {
            // In script execution order ([DefaultExecutionOrder]), then in creation order.
            foreach (var mb in s_Behaviours.Where(b => !b.m_Started && b.m_EnabledCalled).OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToArray())
            {
                if (mb.m_Started || !mb.m_EnabledCalled || !mb.IsAlive) continue;
                mb.m_Started = true;
                if (Messages.Call(mb, "Start", null, out var r) && r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            }
        }

        internal static void RunBehaviours(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnabledCalled && mb.IsAlive) Messages.Send(mb, message);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.IsAlive && mb.m_GameObject.activeInHierarchy) Messages.Call(mb, message, arg == null ? null : new[] { arg }, out _);
        }

        internal static bool SendMessage(MonoBehaviour mb, string name, object value)
        {
            var m = Messages.Find(mb.GetType(), name, value == null ? Type.EmptyTypes : new[] { value.GetType() }) ?? Messages.Find(mb.GetType(), name, null);
            if (m == null) return false;
            var ps = m.GetParameters();
            Messages.Invoke(mb, m, ps.Length == 0 ? null : new[] { value });
            return true;
        }

        /// <summary>Destroys every object of the given scene, or of all scenes when null.</summary>
        internal static void DestroyAll(SceneData scene)
        {
            foreach (var g in s_GameObjects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null && (scene == null || g.m_Scene == scene)) DestroyNow(g);
            if (scene == null)
            {
                lock (s_PendingDestroy) s_PendingDestroy.Clear();
                lock (s_Operations) s_Operations.Clear();
                ScriptableObject[] sos;
                lock (s_ScriptableObjects) sos = s_ScriptableObjects.ToArray();
                foreach (var so in sos) DestroyNow(so);
                Coroutines.Clear();
            }
        }
    }

    /// <summary>Finds and calls MonoBehaviour/ScriptableObject messages (Awake, Update, ...) by name, private ones included.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, string), MethodInfo> s_Cache = new Dictionary<(Type, string, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, Type[] args)
        {
            var key = (type, name, args == null ? "*" : string.Join(",", args.Select(a => a.FullName)));
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    found = args == null
                        ? t.GetMethods(Flags).FirstOrDefault(m => m.Name == name)
                        : t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && Matches(m.GetParameters(), args));
                    if (found != null) break;
                }
                s_Cache[key] = found;
                return found;
            }
        }

        static bool Matches(ParameterInfo[] ps, Type[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++) if (!ps[i].ParameterType.IsAssignableFrom(args[i])) return false;
            return true;
        }

        internal static bool Send(object target, string name) => Call(target, name, null, out _);

        internal static bool Call(object target, string name, object[] args, out object result)
        {
            result = null;
            var m = Find(target.GetType(), name, args == null ? Type.EmptyTypes : args.Select(a => a?.GetType() ?? typeof(object)).ToArray());
            if (m == null) return false;
            result = Invoke(target, m, args);
            return true;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); return null; }
        }
    }

    /// <summary>Finds a type by full or short name across the loaded assemblies.</summary>
    internal static class TypeFinder
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        internal static Type Find(string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(name, out var t) && t != null) return t;
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                t = asms.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                    ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                           .FirstOrDefault(x => x.FullName == name || x.Name == name);
                s_Cache[name] = t;
                return t;
            }
        }
    }
}
