// Stand-in for the Unity engine, which is not rebuilt: coroutines (YieldInstruction, WaitForSeconds, Coroutine and the scheduler)
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        double resumeAt;
        Coroutine waitFor;
        AsyncOperation waitOp;
        int lastFrame = -1;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.go.activeInHierarchy)
            {
                EngineLoop.Report(new InvalidOperationException($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!"));
                return null;
            }
            var c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            all.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in all) if (match(c)) c.done = true;
        }

        void Advance()
        {
            lastFrame = EngineLoop.inFrame ? EngineLoop.frame : -1;
            waitFor = null; waitOp = null; resumeAt = 0;
            while (!done)
            {
                var e = stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { EngineLoop.Report(ex); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                switch (e.Current)
                {
                    case IEnumerator sub: stack.Push(sub); continue;
                    case Coroutine co when !co.done: waitFor = co; return;
                    case Coroutine _: continue;
                    case AsyncOperation op when !op.isDone: waitOp = op; return;
                    case AsyncOperation _: continue;
                    // The wait runs on EngineLoop's clock, which moves a fixed step per frame, so
                    // it ends after a whole number of steps whatever real time passes, unlike
                    // Unity, whose clock follows real frame durations.
                    case WaitForSeconds w: resumeAt = EngineLoop.time + w.seconds; return;
                    default: return;
                }
            }
        }

        void Finish()
        {
            done = true;
            foreach (var c in all.ToArray())
                if (c.waitFor == this && !c.done && c.owner != null && c.owner.go.activeInHierarchy) c.Advance();
        }

        bool Ready => waitFor != null ? waitFor.done : waitOp != null ? waitOp.isDone : EngineLoop.time + 1e-5 >= resumeAt;

        internal static void Tick()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.lastFrame == EngineLoop.frame) continue;
                if (c.owner == null || !c.owner.go.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Advance();
            }
            all.RemoveAll(c => c.done);
        }
    }
}
