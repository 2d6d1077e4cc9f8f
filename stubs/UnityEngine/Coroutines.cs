// Stands in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate and AsyncOperation. Engine.Tick resumes the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine keeps a stack of nested iterators and records what its last yield waits for, and
    /// Ready lets it resume only in the phase of the frame that yield asked for; a coroutine that
    /// ends or throws stops, and Stop steps at once each coroutine that was waiting on it.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        internal float progressValue;

        public bool isDone { get; protected internal set; }

        public float progress
        {
            get { return isDone ? 1f : progressValue; }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        protected AsyncOperation()
        {
        }

        internal AsyncOperation(Action onActivate)
        {
            this.onActivate = onActivate;
            Engine.operations.Add(this);
        }

        // One step a frame: reach 0.9, then finish once activation is allowed.
        internal void Advance()
        {
            if (isDone)
            {
                return;
            }
            if (progressValue < 0.9f)
            {
                progressValue = 0.9f;
                return;
            }
            if (!allowSceneActivation)
            {
                return;
            }
            if (onActivate != null)
            {
                onActivate();
            }
            isDone = true;
            progressValue = 1f;
            if (completed != null)
            {
                completed(this);
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase
        {
            Frame,
            EndOfFrame,
            Fixed
        }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Phase phase;
        int resumeFrame;
        float resumeTime;
        object waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        // True when what the coroutine waits for has happened, checked in the given phase of the frame.
        internal bool Ready(Phase now)
        {
            if (done || now != phase)
            {
                return false;
            }
            if (waitingFor is Coroutine other)
            {
                return other.done;
            }
            if (waitingFor is AsyncOperation op)
            {
                return op.isDone;
            }
            if (waitingFor is WaitForSeconds)
            {
                return Time.time >= resumeTime;
            }
            if (phase == Phase.Frame)
            {
                return Time.frameCount >= resumeFrame;
            }
            return true;
        }

        internal void Step()
        {
            waitingFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done)
                {
                    continue;
                }
                Wait(y);
                return;
            }
        }

        void Wait(object y)
        {
            waitingFor = y;
            phase = Phase.Frame;
            resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds wait)
            {
                resumeTime = Time.time + wait.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                phase = Phase.EndOfFrame;
            }
            else if (y is WaitForFixedUpdate)
            {
                phase = Phase.Fixed;
            }
            else if (y is Coroutine other)
            {
                other.waiters.Add(this);
            }
        }

        internal void Stop()
        {
            if (done)
            {
                return;
            }
            done = true;
            if (owner.lifeCoroutines != null)
            {
                owner.lifeCoroutines.Remove(this);
            }
            foreach (Coroutine waiter in waiters.ToArray())
            {
                if (!waiter.done && waiter.waitingFor == this)
                {
                    waiter.Step();
                }
            }
            waiters.Clear();
        }
    }
}
