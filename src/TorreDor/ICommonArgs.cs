/*
 * Bag of named object arguments: AddArg stores a value under a key, PopArg returns one by key, and
 * Reset is provided.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ICommonArgs
    {
        Dictionary<string, object> args { get; set; }
        void AddArg(string key, object value);
        object PopArg(string key);
        void Reset();
    }
}
