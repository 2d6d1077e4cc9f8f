/*
 * Updateable source of PayCheckItemConfig lists. They can be queried by activity and control id,
 * or by type with controlId defaulting to 0. GetItemDataCostType returns them grouped under int
 * keys in a dictionary.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IPayCheckActivityConfigList : IUpdateable
    {
        List<PayCheckItemConfig> GetAwardeItem();
        List<PayCheckItemConfig> GetAwardItemOverTime();
        List<PayCheckItemConfig> GetItemDataByActivityId(int activityId, int controlId);
        List<PayCheckItemConfig> GetItemDataByType(int type, int controlId = 0);
        Dictionary<int, List<PayCheckItemConfig>> GetItemDataCostType();
    }
}
