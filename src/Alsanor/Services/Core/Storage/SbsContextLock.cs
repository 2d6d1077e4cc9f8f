/*
 * Gives each context string its own lock object, created on first use and dropped once no caller
 * holds it or waits for it. GetLock raises a per-context count under a lock on the shared map,
 * ReturnLock lowers it and removes the entry at zero, and With pairs the two around the action.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Services.Core.Storage
{
    public class SbsContextLock
    {
        private readonly Dictionary<string, LockObject> contextLocks = new Dictionary<string, LockObject>();

        public void With(string context, Action func)
        {
            try
            {
                lock (GetLock(context))
                {
                    func();
                }
            }
            finally
            {
                // The finally returns the count even when func throws, which keeps the counts
                // balanced.
                ReturnLock(context);
            }
        }

        public T With<T>(string context, Func<T> func)
        {
            try
            {
                lock (GetLock(context))
                {
                    return func();
                }
            }
            finally
            {
                ReturnLock(context);
            }
        }

        public object GetLock(string context)
        {
            LockObject lockObj = null;

            lock (contextLocks)
            {
                if (!contextLocks.ContainsKey(context))
                {
                    contextLocks[context] = new LockObject {locker = new object(), count = 0};
                }

                lockObj = contextLocks[context];
                // The count rises before the caller takes the lock, so a waiting thread keeps the
                // entry alive. Two callers raise it to 2, and only the second return removes the
                // entry, so both lock the same object.
                lockObj.count++;
            }

            return lockObj.locker;
        }

        public void ReturnLock(string context)
        {
            lock (contextLocks)
            {
                if (contextLocks.ContainsKey(context))
                {
                    LockObject lockObj = contextLocks[context];
                    lockObj.count--;

                    if (lockObj.count < 1)
                    {
                        contextLocks.Remove(context);
                    }
                }
            }
        }

        private class LockObject
        {
            public object locker;

            public volatile int count;
        }
    }
}
