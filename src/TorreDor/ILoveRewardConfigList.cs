/*
 * Contract for the love reward configs, keyed by number.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ILoveRewardConfigList : IUpdateable
    {
        Dictionary<int, ILoveRewardConfig> DicLoveRewardConfig { get; }
    }
}
