// Stand-in for the Unity engine: coroutines, WaitForSeconds, WaitForSecondsRealtime, AsyncOperation and ResourceRequest.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A running IEnumerator. It runs at once to its first yield, then resumes after the Updates of a later frame:
    /// null waits a frame, WaitForSeconds scaled time, an AsyncOperation until done, and a nested IEnumerator runs
    /// inside it.
    /// </summary>
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        private readonly Component owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int yieldFrame;
        private double resumeTime;
        private bool done;

        private Coroutine(Component owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine is null || owner.destroyed || !owner.go.activeH)
            {
                EngineHost.Log.Add($"Coroutine couldn't be started on {owner.name}: the game object is inactive or the routine null.");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal void Stop() => done = true;

        internal static void StopAll(Component owner)
        {
            foreach (var coroutine in running)
            {
                if (coroutine.owner == (object)owner)
                {
                    coroutine.done = true;
                }
            }
        }

        internal static void RunAll()
        {
            foreach (var coroutine in running.ToArray())
            {
                if (!coroutine.done && coroutine.Ready)
                {
                    coroutine.Advance();
                }
            }
            running.RemoveAll(coroutine => coroutine.done);
        }

        private bool Ready
        {
            get
            {
                if (EngineHost.FrameCount <= yieldFrame)
                {
                    return false;
                }
                switch (waitingFor)
                {
                    case WaitForSeconds _:
                        return Time.timeValue >= resumeTime - 1e-5;
                    case AsyncOperation operation:
                        return operation.isDone;
                    // Any other yielded object, a Coroutine included, resumes on the next frame
                    // here. Unity instead waits until a yielded Coroutine has finished, and
                    // resumes WaitForEndOfFrame at the end of the same frame.
                    default:
                        return true;
                }
            }
        }

        private void Advance()
        {
            while (!done)
            {
                var routine = stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception exception)
                {
                    EngineHost.LogException(exception);
                    done = true;
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = routine.Current;
                yieldFrame = EngineHost.FrameCount;
                if (waitingFor is WaitForSeconds wait)
                {
                    resumeTime = Time.timeValue + wait.seconds;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Waits on unscaled time: a nested routine that runs until the time has passed.
    /// </summary>
    public sealed class WaitForSecondsRealtime : IEnumerator
    {
        private readonly float resumeTime;

        public WaitForSecondsRealtime(float time)
        {
            resumeTime = Time.realtimeSinceStartup + time;
        }

        public object Current => null;

        public bool MoveNext() => Time.realtimeSinceStartup < resumeTime;

        public void Reset() { }
    }

    /// <summary>
    /// An engine operation that completes on a later frame. A handler added after completion runs at once.
    /// </summary>
    public class AsyncOperation
    {
        private Action<AsyncOperation> completedHandlers;

        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove => completedHandlers -= value;
        }

        internal void Complete()
        {
            isDone = true;
            completedHandlers?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset => loaded;
    }
}
