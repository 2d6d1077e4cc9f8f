/*
 * A computation that has not run yet; Run executes it and returns its result. Alsanor.ThreadSafe.Async
 * starts one on the main thread.
 */
using System;

namespace Alsanor.Lambda.Control.Concurrent
{
    public class Async<T>
    {
        private readonly Func<T> _computation;

        public Async(Func<T> computation)
        {
            _computation = computation;
        }

        public T Run()
        {
            return _computation();
        }
    }
}
