/*
 * Updateable set of OnLineItemConfig entries, read as an all-days list or as DailyMissionConfigs,
 * with a settable int dayOfWeek and a lookup by id.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IOnLineActivityConfigList : IUpdateable
    {
        int dayOfWeek { get; set; }
        List<OnLineItemConfig> AllDailyMissionConfigs { get; }
        List<OnLineItemConfig> DailyMissionConfigs { get; }
        OnLineItemConfig GetItemById(int id);
    }
}
