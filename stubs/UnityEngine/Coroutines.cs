// Stand-in for the Unity engine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation). A Coroutine here also carries its running state; StandIn's frame loop resumes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Done once its work happened (a level load) or at once (UnloadUnusedAssets).</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float wakeTime;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool AtEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

        /// <summary>True when the thing it waits for is over (a coroutine never runs twice in a frame).</summary>
        internal bool Ready
        {
            get
            {
                object w = waitingFor;
                if (done) return false;
                if (w is WaitForEndOfFrame) return true;
                if (lastFrame == Time.frameCount) return false;
                if (w == null) return true;
                if (w is WaitForSeconds) return Time.time + 1e-4f >= wakeTime;
                if (w is Coroutine) return ((Coroutine)w).done;
                if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
                if (w is WWW) return ((WWW)w).isDone;
                return true;
            }
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            StandIn.Coroutines.Remove(this);
        }

        /// <summary>Runs until the next yield; a yielded IEnumerator runs nested at once.</summary>
        internal void Advance()
        {
            lastFrame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { StandIn.Report(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                waitingFor = y;
                if (y is WaitForSeconds) wakeTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }
    }
}
