// Part of the stand-in for the Unity engine (its coroutine scheduler and MonoBehaviour.Invoke), written for this project
// from its callers: a coroutine runs at once up to its first yield, then resumes in the frame phase its yield asks for;
// one waiting on another coroutine goes on as soon as that one runs to its end, in the same frame, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal enum CoroutinePhase { Update, FixedUpdate, EndOfFrame }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();

        sealed class Invocation { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); GoOnAfter(co); return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Waiting = y;
                co.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.m_Done = true; s_Running.Remove(co); }

        static void GoOnAfter(Coroutine ended)
        {
            foreach (var co in s_Running.Where(c => c.m_Waiting == (object)ended).ToArray())
                if (!co.m_Done && co.m_Owner.IsAlive) Step(co);
        }

        static bool Ready(Coroutine co, CoroutinePhase phase)
        {
            switch (co.m_Waiting)
            {
                case WaitForEndOfFrame _: return phase == CoroutinePhase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == CoroutinePhase.FixedUpdate;
                case WaitForSeconds _: return phase == CoroutinePhase.Update && Time.frameCount > co.m_YieldFrame && Time.time >= co.m_ResumeTime;
                case Coroutine c: return phase == CoroutinePhase.Update && c.m_Done;
                case AsyncOperation op: return phase == CoroutinePhase.Update && op.isDone;
                default: return phase == CoroutinePhase.Update && Time.frameCount > co.m_YieldFrame;
            }
        }

        internal static void Run(CoroutinePhase phase)
        {
            foreach (var co in s_Running.ToArray())
                if (!co.m_Done && co.m_Owner.IsAlive && Ready(co, phase)) Step(co);
            if (phase == CoroutinePhase.Update) RunInvokes();
        }

        internal static void Stop(MonoBehaviour mb, IEnumerator routine) { foreach (var co in s_Running.Where(c => c.m_Owner == (object)mb && c.m_Routine == routine).ToArray()) Finish(co); }
        internal static void Stop(MonoBehaviour mb, Coroutine routine) { if (routine != null && routine.m_Owner == (object)mb) Finish(routine); }
        internal static void Stop(MonoBehaviour mb, string method) { foreach (var co in s_Running.Where(c => c.m_Owner == (object)mb && c.m_MethodName == method).ToArray()) Finish(co); }
        internal static void StopAll(MonoBehaviour mb) { foreach (var co in s_Running.Where(c => c.m_Owner == (object)mb).ToArray()) Finish(co); }
        internal static void Clear() { foreach (var co in s_Running.ToArray()) Finish(co); s_Invokes.Clear(); }

        internal static void Invoke(MonoBehaviour mb, string method, float delay, float repeat) => s_Invokes.Add(new Invocation { Owner = mb, Method = method, Time = Time.time + delay, Repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => i.Owner == (object)mb && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_Invokes.Any(i => i.Owner == (object)mb && (method == null || i.Method == method));

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (!inv.Owner.IsAlive) { s_Invokes.Remove(inv); continue; }
                if (Time.time < inv.Time || !inv.Owner.m_GameObject.activeInHierarchy) continue;
                if (inv.Repeat > 0) inv.Time += inv.Repeat; else s_Invokes.Remove(inv);
                // A method that cannot be found is skipped silently here, unlike Unity, which logs
                // an error when an Invoke cannot call its method.
                Messages.Send(inv.Owner, inv.Method);
            }
        }
    }
}
