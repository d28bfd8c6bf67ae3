// Stand-in for the engine's coroutines and invokes: Coroutine and the yield instructions (WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction), the scheduler the frame loop runs, and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeAt;
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.go == null || !owner.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until its next yield; a yielded IEnumerator runs nested at once, its caller goes on when it ends.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; co.stack.Clear(); running.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is Coroutine c) return c.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (co.yieldFrame >= Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.time + 1e-5f >= co.resumeAt;
            if (y == null || y is YieldInstruction) return true;
            // Any other yielded object is polled here for a bool keepWaiting or isDone property by
            // reflection; Unity does not look at such properties on an arbitrary object and
            // resumes it after one frame, as for null.
            PropertyInfo p = y.GetType().GetProperty("keepWaiting");
            if (p != null && p.PropertyType == typeof(bool)) return !(bool)p.GetValue(y);
            p = y.GetType().GetProperty("isDone");
            if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(y);
            return true;
        }

        internal static void RunFrame(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.owner.destroyed) continue;
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
                if (ready) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner) Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.ToArray()) if (co.owner == owner && co.routine == routine) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray()) if (ReferenceEquals(co.owner, owner)) Finish(co);
        }
        internal static void Clear() { running.Clear(); }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour owner; public string method; public float due, rate; public long order; }
        static readonly List<Entry> entries = new List<Entry>();
        static long counter;

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            if (EngineLoop.FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate, order = counter++ });
        }

        internal static void Run()
        {
            List<Entry> due = new List<Entry>();
            foreach (Entry e in entries) if (e.due <= Time.time + 1e-5f) due.Add(e);
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.order.CompareTo(b.order));
            foreach (Entry e in due)
            {
                if (!entries.Contains(e)) continue;
                if (e.owner.destroyed) { entries.Remove(e); continue; }
                if (e.rate < 0) entries.Remove(e);
                else e.due = e.rate > 0 ? e.due + e.rate : Time.time + EngineLoop.deltaTime * 0.5f;
                EngineLoop.Call(e.owner, e.method);
            }
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static void Clear() { entries.Clear(); }
    }
}
