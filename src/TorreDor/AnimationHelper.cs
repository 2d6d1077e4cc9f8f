/*
 * Staggers item animations on the board by giving each item at the affected indices a delay that
 * grows with its board distance from a source index.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    class AnimationHelper : IAnimationHelper
    {
        [Inject]
        public IBoard board { get; set; }

        public void AddDelayedAnimation(int index, IList<int> affectedIndices, float animationDelay, float baseDelay = 0)
        {
            for (int i = 0; i < affectedIndices.Count; i++)
            {
                var destIndex = affectedIndices[i];
                var entities = board.GetItemsAt(destIndex);

                for (int j = 0; j < entities.Count; j++)
                {
                    var itemEntity = entities[j];

                    // skip items that were already animated with a manual delay
                    if (itemEntity.HasComponent(CId.Empty) || itemEntity.HasComponent(CId.ItemEventsBaseDelay))
                        continue;

                    var d = itemEntity.AddComponent<Delay>(CId.ItemEventsBaseDelay);
                    // The delay is baseDelay plus distance times animationDelay. For example, base
                    // 0.1, distance 3 and step 0.05 give 0.25. Skipped items keep whatever delay
                    // they already have.
                    d.delay = baseDelay + board.GetDistance(index, destIndex) * animationDelay;
                }
            }
        }
    }
}
