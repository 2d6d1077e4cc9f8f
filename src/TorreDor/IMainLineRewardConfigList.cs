/*
 * Contract for the main line reward configs, keyed by id and looked up by level.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMainLineRewardConfigList : IUpdateable
    {
        Dictionary<int, IMainLineRewardConfig> DicMainLineRewardConfig { get; }

        IMainLineRewardConfig GetConfigByLevel(int level);
    }
}
