// Stand-in for the Unity engine's coroutines and yield instructions (UnityEngine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while a coroutine yielding this must keep waiting (checked once per frame).
        internal virtual bool KeepWaiting
        {
            get { return false; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    // A running routine: a stack of enumerators (nested IEnumerators run inside it) and what it waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        int yieldFrame;
        double resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal override bool KeepWaiting
        {
            get { return !done; }
        }

        internal void Stop()
        {
            done = true;
            EngineHost.coroutines.Remove(this);
        }

        // Whether what it waits on is over, looked at during the coroutine pass of a frame.
        internal bool Ready
        {
            get
            {
                if (Time.frameCount <= yieldFrame)
                {
                    return false;
                }
                switch (waitingOn)
                {
                    case WaitForSeconds _:
                        return Time.timeAsDouble + 1e-5 >= resumeTime;
                    case YieldInstruction y:
                        return !y.KeepWaiting;
                    default:
                        return true;
                }
            }
        }

        // Runs the routine up to its next wait (or its end).
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch
                {
                    Stop();
                    throw;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w)
                {
                    resumeTime = Time.timeAsDouble + w.seconds;
                }
                return;
            }
        }
    }
}
