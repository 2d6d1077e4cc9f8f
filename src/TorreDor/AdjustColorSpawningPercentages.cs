/*
 * Recomputes how strongly each color is weighted when new gems spawn, based on how well the
 * current board connects. Execute fills a list with gem clusters through a signal and asks the
 * adaptive spawning service for the largest connection count. It turns that count into a weight
 * budget and hands the budget out in chunks of 16 along the round's color order. The result
 * replaces round.colorSpawnPercentages as a whole.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class AdjustColorSpawningPercentages : Command
    {
        /// <summary>
        /// The budget is clamped to 20..96, so between two and six colors get a weight (20 splits
        /// as 16+4, and 96 is exactly six full chunks).
        /// </summary>
        private const int COLORS_MIN = 20;
        private const int COLORS_MAX = 96;
        private const int COLORS_MULTIPLIER = 61;
        private const int COLORS_OFFSET = -27;
        private const int WEIGHT_FULL = 16;

        // Injects -------

        [Inject]
        public FindGemClustersSignal findGemClusters { get; set; }

        [Inject]
        public IAdaptiveColorSpawning adaptiveColorSpawning { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ILevel level { get; set; }

        // Methods -------

        public override void Execute()
        {
            var gemClusters = new List<GemCluster>();
            findGemClusters.Dispatch(gemClusters, FindGemClusters.Options.IgnoreEmpties);

            int maxConnections = adaptiveColorSpawning.GetMaxConnections(gemClusters, true);
            int totalColors = CalculateTotalColors(maxConnections);
            Dictionary<ColorId, int> spawnPercentages = new Dictionary<ColorId, int>();

            IList<ColorId> order = round.colorOrder;

            // Colors after the budget runs out get no entry at all, and any budget still left when
            // the order ends is dropped.
            for (int i = 0, count = order.Count;  i < count;  i++)
            {
                ColorId colorId = order[i];

                if (totalColors >= WEIGHT_FULL)
                {
                    spawnPercentages[colorId] = WEIGHT_FULL;
                }
                else
                {
                    spawnPercentages[colorId] = totalColors;
                }

                totalColors -= WEIGHT_FULL;
                
                if (totalColors <= 0)
                {
                    break;
                }
            }

            round.colorSpawnPercentages = spawnPercentages;
        }

        private int CalculateTotalColors(int connections)
        {
            // Example: 100 connections with a zero level offset gives 2 * 61 - 27 = 95, which
            // splits as 16,16,16,16,16,15 over six colors.
            return Math.Min(Math.Max((int)Math.Round(Math.Log10(connections) * COLORS_MULTIPLIER + COLORS_OFFSET + GetACSOffset(connections)), COLORS_MIN), COLORS_MAX);
        }

        private int GetACSOffset(int connections)
        {
            if (level.acsMin == level.acsMax)
            {
                return level.acsMin;
            }

            float factor = 1f;

            // The factor is the linear position of connections between connectionsStart and
            // connectionsAll. If that range is empty or inverted, the factor stays 1 and acsMax is
            // used. Example: start 10, all 30, connections 20, acsMin -5, acsMax 15 gives a factor
            // of 0.5 and an offset of 5.
            if (adaptiveColorSpawning.connectionsAll > adaptiveColorSpawning.connectionsStart)
			{
			    connections = Math.Max(adaptiveColorSpawning.connectionsStart, connections);
			    connections = Math.Min(adaptiveColorSpawning.connectionsAll, connections);

			    factor = (connections - adaptiveColorSpawning.connectionsStart) / (float)(adaptiveColorSpawning.connectionsAll - adaptiveColorSpawning.connectionsStart);
			}

            return level.acsMin + (int)(factor * (level.acsMax - level.acsMin));
        }
    }
}
