// Stands in for the rest of the promise library whose helpers are copied in src/Promises: Promise<T> (settles once,
// handlers added later still run), Deferred<T> (settles it; RunAsync runs an action on a worker thread or a coroutine
// on the engine), PromiseService (hands a promise's outcome to the main thread) and MainThreadDispatcher (a queue the
// engine drains each frame through Engine.onFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Promises
{
    public class Promise<T>
    {
        public delegate void Fulfilled(T result);

        public delegate void Failed(Exception error);

        public delegate void Progressed(float progress);

        readonly object gate = new object();
        Fulfilled onFulfilled;
        Failed onFailed;
        Progressed onProgressed;
        T result;
        Exception error;

        public PromiseState state { get; private set; }

        public float progress { get; private set; }

        public event Fulfilled OnFulfilled
        {
            add
            {
                lock (gate)
                {
                    if (state == PromiseState.Pending)
                    {
                        onFulfilled += value;
                        return;
                    }
                }
                if (state == PromiseState.Fulfilled)
                {
                    value(result);
                }
            }
            remove
            {
                lock (gate)
                {
                    onFulfilled -= value;
                }
            }
        }

        public event Failed OnFailed
        {
            add
            {
                lock (gate)
                {
                    if (state == PromiseState.Pending)
                    {
                        onFailed += value;
                        return;
                    }
                }
                if (state == PromiseState.Failed)
                {
                    value(error);
                }
            }
            remove
            {
                lock (gate)
                {
                    onFailed -= value;
                }
            }
        }

        public event Progressed OnProgressed
        {
            add
            {
                lock (gate)
                {
                    onProgressed += value;
                }
            }
            remove
            {
                lock (gate)
                {
                    onProgressed -= value;
                }
            }
        }

        // Runs the handlers on the main thread once this settles (see PromiseService).
        public Promise<T> QueueOnMainThread(Fulfilled onFulfilled, Failed onFailed = null, Progressed onProgressed = null)
        {
            PromiseService.AddPromise(this, onFulfilled, onFailed, onProgressed);
            return this;
        }

        internal void Settle(PromiseState outcome, T value, Exception exception)
        {
            Fulfilled fulfilled;
            Failed failed;
            lock (gate)
            {
                if (state != PromiseState.Pending)
                {
                    throw new InvalidOperationException("The promise is already " + state + ".");
                }
                result = value;
                error = exception;
                state = outcome;
                if (outcome == PromiseState.Fulfilled)
                {
                    progress = 1f;
                }
                fulfilled = onFulfilled;
                failed = onFailed;
                onFulfilled = null;
                onFailed = null;
                onProgressed = null;
            }
            if (outcome == PromiseState.Fulfilled)
            {
                fulfilled?.Invoke(value);
            }
            else
            {
                failed?.Invoke(exception);
            }
        }

        internal void Report(float value)
        {
            Progressed progressed;
            lock (gate)
            {
                if (state != PromiseState.Pending)
                {
                    return;
                }
                progress = value;
                progressed = onProgressed;
            }
            progressed?.Invoke(value);
        }
    }

    public class Deferred<T>
    {
        // Set one of these before RunAsync: an action runs on a worker thread, a coroutine on the engine's main thread.
        public Func<T> action;
        public Func<IEnumerator> coroutine;

        public Promise<T> promise { get; } = new Promise<T>();

        public PromiseState state
        {
            get { return promise.state; }
        }

        public void Fulfill(T result)
        {
            promise.Settle(PromiseState.Fulfilled, result, null);
        }

        public void Fail(Exception error)
        {
            promise.Settle(PromiseState.Failed, default(T), error);
        }

        public void Progress(float progress)
        {
            promise.Report(progress);
        }

        public Promise<T> RunAsync()
        {
            if (action != null)
            {
                Task.Run(() =>
                {
                    T result;
                    try
                    {
                        result = action();
                    }
                    catch (Exception e)
                    {
                        Fail(e);
                        return;
                    }
                    Fulfill(result);
                });
            }
            else if (coroutine != null)
            {
                MainThreadDispatcher.Dispatch(() => PromiseService.Runner().StartCoroutine(RunCoroutine()));
            }
            else
            {
                Fail(new InvalidOperationException("Deferred has neither an action nor a coroutine to run."));
            }
            return promise;
        }

        IEnumerator RunCoroutine()
        {
            var wrapper = new Coroutine<T>();
            IEnumerator routine;
            try
            {
                routine = coroutine();
            }
            catch (Exception e)
            {
                Fail(e);
                yield break;
            }
            yield return PromiseService.Runner().StartCoroutine(wrapper.WrapRoutine(routine));
            T result;
            try
            {
                result = wrapper.returnValue;
            }
            catch (Exception e)
            {
                Fail(e);
                yield break;
            }
            Fulfill(result);
        }
    }

    public static class PromiseService
    {
        sealed class CoroutineRunner : MonoBehaviour
        {
        }

        static CoroutineRunner runner;

        // Calls the handlers on the main thread once the promise settles.
        public static void AddPromise<T>(Promise<T> promise, Promise<T>.Fulfilled onFulfilled, Promise<T>.Failed onFailed, Promise<T>.Progressed onProgressed)
        {
            if (onFulfilled != null)
            {
                promise.OnFulfilled += result => MainThreadDispatcher.Dispatch(() => onFulfilled(result));
            }
            if (onFailed != null)
            {
                promise.OnFailed += error => MainThreadDispatcher.Dispatch(() => onFailed(error));
            }
            if (onProgressed != null)
            {
                promise.OnProgressed += value => MainThreadDispatcher.Dispatch(() => onProgressed(value));
            }
        }

        // The object that runs promise coroutines, made on first use and kept across scene loads.
        internal static MonoBehaviour Runner()
        {
            if (runner == null)
            {
                var go = new GameObject("PromiseService");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineRunner>();
            }
            return runner;
        }
    }

    public static class MainThreadDispatcher
    {
        static readonly List<Action> queue = new List<Action>();
        static bool hooked;

        public static void Init()
        {
            lock (queue)
            {
                if (!hooked)
                {
                    hooked = true;
                    Engine.onFrame += RunQueued;
                }
            }
        }

        public static void Dispatch(Action action)
        {
            Init();
            lock (queue)
            {
                queue.Add(action);
            }
        }

        static void RunQueued()
        {
            Action[] due;
            lock (queue)
            {
                due = queue.ToArray();
                queue.Clear();
            }
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
