/*
 * Holds a list of signals that starts empty on construction, for callers to add to and read
 * through the interface.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor {
    public class CrossContextSignalCache : ICrossContextSignalCache
    {
    	public IList<BaseSignal> signals { get; private set; }

    	public CrossContextSignalCache()
    	{
    		signals = new List<BaseSignal>();
    	}
    }
}
