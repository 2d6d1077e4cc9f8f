/*
 * Runs a callback once after a delay in seconds of game time, on the main thread, from a
 * coroutine on the GameEntry object (so it does not depend on the caller being a MonoBehaviour).
 */
using System;
using System.Collections;
using UnityEngine;

namespace calmefen.Base
{
    public static class InvokeS
    {
        /// <summary>
        /// A delay of 0 or less still waits for the next frame.
        /// </summary>
        public static void Run(Action callback, float delay)
        {
            GameEntry.StartRoutine(DelayCall(callback, delay));
        }

        static IEnumerator DelayCall(Action callback, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return null;
            }
            callback();
        }
    }
}
