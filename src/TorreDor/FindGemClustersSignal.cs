/*
 * Declares a signal that passes a GemCluster list and FindGemClusters.Options to its listeners.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class FindGemClustersSignal : Signal<List<GemCluster>, FindGemClusters.Options> { }
}
