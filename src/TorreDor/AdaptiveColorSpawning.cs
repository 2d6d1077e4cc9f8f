/*
 * Tracks two connection counters, which the PostConstruct call resets to zero, and finds the
 * largest connection count across a list of gem clusters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AdaptiveColorSpawning : IAdaptiveColorSpawning
    {
        public int connectionsStart { get; set; }

        public int connectionsAll { get; set; }

        [PostConstruct]
        public void Reset()
        {
            connectionsStart = 0;
            connectionsAll = 0;
        }

        public int GetMaxConnections(List<GemCluster> gemClusters, bool useExtraConnections = false)
        {
            int max = 0;

            for (int i = 0, l = gemClusters.Count; i < l; i++)
            {
                var cluster = gemClusters[i];
                // Extra connections are cast to int, which truncates them: 3 connections plus 1.7
                // extra gives 4. An empty list returns 0.
                max = Math.Max(max,
                    cluster.amountConnections + (int)(useExtraConnections ? cluster.amountExtraConnections : 0f));
            }

            return max;
        }
    }
}
