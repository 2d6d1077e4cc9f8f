/*
 * Passes listeners a nested dictionary that maps string keys to string-keyed lists of strings.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class SerializeBoardSignal : Signal<IDictionary<string, IDictionary<string, IList<string>>>>
    {
    }
}
