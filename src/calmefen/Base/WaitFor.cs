/*
 * Checks a condition once a frame and runs the callback the first time it holds. A condition that
 * already holds runs the callback at once, inside Run.
 */
using System;
using System.Collections;

namespace calmefen.Base
{
    public static class WaitFor
    {
        public static void Run(Func<bool> condition, Action callback)
        {
            GameEntry.StartRoutine(Wait(condition, callback));
        }

        static IEnumerator Wait(Func<bool> condition, Action callback)
        {
            while (!condition())
            {
                yield return null;
            }
            callback();
        }
    }
}
