/*
 * Wraps an IEnumerator so the value it ends on, or the exception it throws, can be read once the
 * wrapper has run, with any exception rethrown when returnValue is read.
 */
using UnityEngine;
using System.Collections;
using Promises;
using System;

namespace Promises
{
    public class Coroutine<T>
    {
        public Coroutine coroutine;
        private T _returnValue;
        private Exception _exception;

        public T returnValue
        {
            get
            {
                if (_exception != null) throw _exception;
                return _returnValue;
            }
        }

        /// <summary>
        /// Steps the inner routine by hand, yielding each of its values to the caller. When
        /// MoveNext returns false, whatever Current then holds is cast to T. An exception from
        /// MoveNext or from that cast is stored and ends the loop.
        /// </summary>
        public IEnumerator WrapRoutine(IEnumerator routine)
        {
            while (true)
            {
                try
                {
                    if (!routine.MoveNext())
                    {
                        _returnValue = (T)routine.Current;
                        break;
                    }
                }
                catch (Exception e)
                {
                    _exception = e;
                    break;
                }

                yield return routine.Current;
            }
        }

    }
}
