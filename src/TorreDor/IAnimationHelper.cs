/*
 * Contract for scheduling staggered animations along a run of board indices. Each affected index
 * gets a delay scaled by animationDelay from the starting index, plus an optional baseDelay that
 * defaults to 0.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IAnimationHelper
    {
        // index: Starting index of the indexes in windowIndices
        // affectedIndices: Indices that are affected by the move (below start to top)
        // animationDelay: Multiplies the (index + 1 - i) of affectedIndices calculating the delay at the given location
        // baseDelay: Delay on top off the per index delay
        void AddDelayedAnimation(int index, IList<int> affectedIndices, float animationDelay, float baseDelay = 0);
    }
}
