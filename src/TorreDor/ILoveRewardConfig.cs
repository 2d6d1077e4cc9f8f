/*
 * Contract for one love reward config: its number and the levels it covers.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ILoveRewardConfig : IUpdateable
    {
        int num { get; }
        List<int> level_ids { get; }
    }
}
