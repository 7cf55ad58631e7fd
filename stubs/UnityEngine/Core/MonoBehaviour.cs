// Stands in for Unity's MonoBehaviour and ScriptableObject: coroutines, Invoke, and the messages (Awake, OnEnable, Start,
// Update, ...) that the stand-in's frame driver calls by reflection, private methods included, as Unity does.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        public bool useGUILayout { get; set; } = true;
        /// <summary>
        /// A plain stored flag in this stub; in Unity setting it lets the behaviour run its
        /// messages in edit mode in the Editor.
        /// </summary>
        public bool runInEditMode { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? Type.EmptyTypes : new[] { value.GetType() }) ?? Messages.Find(GetType(), methodName, null);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(e);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }
        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Coroutines.Invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Coroutines.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Coroutines.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Coroutines.CancelInvoke(this, methodName);
        public bool IsInvoking() => Coroutines.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public partial class ScriptableObject : Object
    {
        public ScriptableObject() { }
        public static ScriptableObject CreateInstance(string className)
        {
            var t = TypeFinder.Find(className);
            return t == null ? null : CreateInstance(t);
        }
        public static ScriptableObject CreateInstance(Type type) => CreateInstance(type, null);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Creates the instance, lets <paramref name="populate"/> set its serialized fields, then sends Awake and OnEnable.</summary>
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> populate)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            populate?.Invoke(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            Engine.RegisterScriptableObject(so);
            return so;
        }
        [Obsolete] public void SetDirty() { }
    }
}
