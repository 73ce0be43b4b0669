// Stand-in for Unity's coroutines: MonoBehaviour.StartCoroutine runs the body at once up to its
// first yield; then once a frame after Update: null waits a frame, WaitForSeconds waits scaled
// time, a nested IEnumerator runs inside, a Coroutine is waited for. A coroutine ends with its
// owner's destruction or deactivation; an exception ends it and is logged.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine awaited;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            all.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine only)
        {
            foreach (Coroutine co in all) if (co.owner == owner && (only == null || co == only)) co.done = true;
        }

        internal static void Step()
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (co.done || Time.frameCount < co.resumeFrame || Time.now < co.resumeTime - 1e-6 || (co.awaited != null && !co.awaited.done)) continue;
                Advance(co);
            }
            all.RemoveAll(co => co.done);
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.awaited = top.Current as Coroutine;
                co.resumeTime = top.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
                co.resumeFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
