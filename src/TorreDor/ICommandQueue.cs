/*
 * Two parallel queues of Action calls: Add, HasNext and ExecuteNext for one, and the TE-suffixed
 * trio for the other.
 */
using System;

namespace TorreDor
{
    public interface ICommandQueue
    {
        void Add(Action commandCall);
        bool HasNext();
        void ExecuteNext();
        void AddTE(Action commandCall);
        bool HasNextTE();
        void ExecuteNextTE();
    }
}
