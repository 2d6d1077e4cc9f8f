/*
 * Parses item weight rows from the JSON "content" array into a dictionary keyed by item_id. Each
 * Update replaces the earlier contents, and on duplicate ids the last row wins.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class MP_ItemWeightDic : IMP_ItemWeightDic, IUpdateable
	{
    Dictionary<int, IMP_ItemWeight> _itemWeightDic = new Dictionary<int, IMP_ItemWeight>();

    public Dictionary<int, IMP_ItemWeight> itemWeightDic
    {
        get
        {
            return _itemWeightDic;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the id was not in the last loaded data.
    /// </summary>
    public IMP_ItemWeight GetItemWeight(int id)
    {
        return itemWeightDic[id];
    }

    public void Update(JSONNode data)
    {
        itemWeightDic.Clear();
        foreach (JSONNode n in data.GetCollection("content"))
        {
            IMP_ItemWeight itemWeight = new MP_ItemWeight();
            itemWeight.Update(n);
            itemWeightDic[itemWeight.item_id] = itemWeight;
        }
    }

}
}
