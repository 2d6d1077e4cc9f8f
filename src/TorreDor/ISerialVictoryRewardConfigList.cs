/*
 * Updateable reward configs looked up by serial count, giving an item config, buff ids, a box id
 * and a box count. It also exposes a total config count and a match id for a box id.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ISerialVictoryRewardConfigList : IUpdateable
    {
        SerialVictoryRewardItemConfig GetItemConfig(int serialCount);

        List<int> GetBuffId(int serialCount);

        int GetConfigCount();

        int GetBoxMatchId(int boxId);

        int GetBoxId(int serialCount);

        int GetBoxCount(int serialCount);
    }
}
