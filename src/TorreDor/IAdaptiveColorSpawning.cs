/*
 * Contract for adaptive colour spawning: two settable connection counts, and GetMaxConnections
 * over gem clusters, which counts extra connections only when asked.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IAdaptiveColorSpawning
    {
        int connectionsStart { get; set; }
        int connectionsAll { get; set; }
        int GetMaxConnections(List<GemCluster> gemClusters, bool useExtraConnections = false);
    }
}
