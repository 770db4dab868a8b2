// Stand-in for Unity's coroutine scheduler and yield instructions (Unity engine), plus MonoBehaviour.Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame, m_EofFrame;
        internal double m_WaitUntil;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until;
        float m_Time;
        public float waitTime { get => m_Time; set { m_Time = value; Restart(); } }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        internal void Restart() => m_Until = Time.s_Real + m_Time;
        public override bool keepWaiting => Time.s_Real + 1e-6 < m_Until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Time; public float Rate; public bool Cancelled; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear() { s_All.Clear(); s_Invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        internal static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            co.m_Owner?.m_Coroutines.Remove(co);
        }

        // Runs the coroutine until it yields something to wait on (a nested IEnumerator runs at once, inside it).
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { co.m_Stack.Push(e2); continue; }
                if (y is Coroutine c && c.m_Done) continue;
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                co.m_EofFrame = EngineHost.s_InStep && !EngineHost.s_EndOfFrame ? Time.frameCount : Time.frameCount + 1;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
                if (y is WaitForSecondsRealtime wr) wr.Restart();
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= co.m_EofFrame;
            if (endOfFrame || co.m_WaitFrame >= Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.s_Time + 1e-5 >= co.m_WaitUntil;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.m_Done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                var o = co.m_Owner;
                if (o.m_Destroyed || !o.m_GameObject.activeInHierarchy) { Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { EngineHost.LogException(e); Finish(co); continue; }
                if (ready) Advance(co);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            if (EngineHost.FindMethod(owner.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.s_Time + Math.Max(0f, delay), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var i in s_Invokes) if (ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method)) i.Cancelled = true;
            s_Invokes.RemoveAll(i => i.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Exists(i => !i.Cancelled && ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));

        internal static void TickInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.Cancelled) continue;
                if (i.Owner.m_Destroyed) { i.Cancelled = true; continue; }
                if (Time.s_Time + 1e-5 < i.Time) continue;
                if (i.Rate > 0f) i.Time += i.Rate; else i.Cancelled = true;
                EngineHost.Call(i.Owner, i.Method);
            }
            s_Invokes.RemoveAll(i => i.Cancelled || i.Owner.m_Destroyed);
        }
    }
}
