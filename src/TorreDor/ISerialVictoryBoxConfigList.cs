/*
 * Updateable box item configs grouped by int box id. It offers a box count, a per-box lookup, a
 * gold check that takes a box id and type, and a random pick from a given list.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ISerialVictoryBoxConfigList : IUpdateable
    {
        Dictionary<int, List<SerialVictoryBoxItemConfig>> serialVicBoxItemDatas { get; }

        int GetBoxCount();
        List<SerialVictoryBoxItemConfig> GetConfigListByBoxId(int boxId);
        bool IsGoldBox(int boxId,int type);
        SerialVictoryBoxItemConfig GetRandomItem(List<SerialVictoryBoxItemConfig> list);
    }
}
