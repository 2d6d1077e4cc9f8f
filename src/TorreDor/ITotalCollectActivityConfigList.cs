/*
 * All three getters return List<TotalCollectItemConfig>, and GetConfigByControlId selects entries
 * by an int control id.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ITotalCollectActivityConfigList : IUpdateable
    {
		List<TotalCollectItemConfig> GetAwardeItem();
		List<TotalCollectItemConfig> GetAwardItemOverTime();
		List<TotalCollectItemConfig> GetConfigByControlId(int controlId);
    }
}
