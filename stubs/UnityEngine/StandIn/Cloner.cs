// Part of the stand-in for the Unity engine (Object.Instantiate), written for this project from its callers: clones a
// GameObject hierarchy with its components, copying their serialized fields by Unity's rules and pointing references into
// the cloned hierarchy at the clones; then Awake/OnEnable run on the clone if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || !original.IsAlive) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                GameObject root;
                Engine.Suspended++;
                try
                {
                    root = CloneTree(srcGo, map);
                    foreach (var pair in map.ToArray())
                        if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
                        else if (pair.Key is Transform st) ((Transform)pair.Value).CopyFrom(st);
                    root.name = srcGo.name + "(Clone)";
                    if (parent != null) root.m_Transform.SetParent(parent, false);
                    if (position.HasValue) { root.m_Transform.position = position.Value; root.m_Transform.rotation = rotation.Value; }
                    else if (parent == null && srcGo.m_Transform.m_Parent != null) { root.m_Transform.position = srcGo.m_Transform.position; root.m_Transform.rotation = srcGo.m_Transform.rotation; }
                    else if (parent != null && worldSpace && srcGo.m_Transform.m_Parent == null)
                    {
                        root.m_Transform.position = srcGo.m_Transform.position; root.m_Transform.rotation = srcGo.m_Transform.rotation;
                    }
                }
                finally { Engine.Suspended--; }
                if (root.activeInHierarchy) Engine.OnActiveChanged(root, true);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var clone = ScriptableObject.CreateInstance(so.GetType(), c => CopyFields(so, c, map, 0));
                clone.name = so.name + "(Clone)";
                return clone;
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            for (var t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (src.m_Transform is RectTransform) Engine.ReplaceTransform(go, (Transform)Activator.CreateInstance(typeof(RectTransform), true));
            map[src.m_Transform] = go.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                Engine.Attach(go, nc);
                map[c] = nc;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.SetParent(go.m_Transform, false);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            var ownAssembly = typeof(Object).Assembly;
            for (var t = src.GetType(); t != null && t != typeof(object) && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    var serialized = t.Assembly == ownAssembly
                        || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))) && (IsSerializable(f.FieldType) || f.IsDefined(typeof(SerializeReference))));
                    if (!serialized) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth + 1, t.Assembly == ownAssembly));
                }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth, bool shallowOwn)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            // Values nested more than ten levels deep are shared with the original, not copied;
            // Unity serializes no deeper than ten levels, so it does not carry them into the
            // clone.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10 || typeof(Delegate).IsAssignableFrom(t)) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1, shallowOwn), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth + 1, shallowOwn));
                return nl;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            if (!IsSerializable(t)) return shallowOwn ? v : null;
            object copy;
            try { copy = Activator.CreateInstance(t, true); } catch { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth);
            return copy;
        }
    }
}
