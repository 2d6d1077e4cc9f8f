/*
 * Reusable options for showing a score rank: a float delay, two flags, and Reset.
 */
using UnityEngine;

namespace TorreDor
{
    public interface IScoreRankArgs
    {
        float delayShow { get; set; }
        bool showNPCScore { get; set; }
        bool refreshSelf { get; set; }
        void Reset();
    }
}
