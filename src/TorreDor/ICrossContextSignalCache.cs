/*
 * Holds a read-only list of BaseSignal instances.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public interface ICrossContextSignalCache
    {
        IList<BaseSignal> signals { get; }
    }
}
