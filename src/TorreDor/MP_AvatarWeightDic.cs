/*
 * Builds two lookups over avatar weight rows parsed from the "content" array of a JSON node. One
 * groups rows by bg_id and the other indexes them by avatar_id. Update rebuilds both from scratch,
 * so lookups reflect only the last data passed in.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{

	public class MP_AvatarWeightDic : IMP_AvatarWeightDic, IUpdateable
	{
    /// <summary>
    /// Maps bg_id to every row with that background, in input order, and keeps duplicates.
    /// </summary>
    Dictionary<int, List<IMP_AvatarWeight>> avatarWeightDic = new Dictionary<int, List<IMP_AvatarWeight>>();
    /// <summary>
    /// A later row with the same avatar_id replaces the earlier one here, while both rows stay in
    /// the bg lists.
    /// </summary>
    Dictionary<int, IMP_AvatarWeight> weightDic = new Dictionary<int, IMP_AvatarWeight>();

    /// <summary>
    /// Returns a fresh list, so callers can add or remove entries without touching the stored
    /// group. An unknown bg_id throws KeyNotFoundException.
    /// </summary>
    public List<IMP_AvatarWeight> GetAvatarsOfBg(int bg_id)
    {
        List<IMP_AvatarWeight> avatarWeights = avatarWeightDic[bg_id];
        IMP_AvatarWeight[] newlist = new MP_AvatarWeight[avatarWeights.Count];
        avatarWeights.CopyTo(newlist);
        return new List<IMP_AvatarWeight>(newlist);
    }

    public IMP_AvatarWeight GetAvatarWeightByID(int id)
    {
        return weightDic[id];
    }

    public void Update(JSONNode data)
    {
        avatarWeightDic.Clear();
        weightDic.Clear();

        foreach (JSONNode n in data.GetCollection("content"))
        {
            IMP_AvatarWeight avatarWeight = new MP_AvatarWeight();
            avatarWeight.Update(n);

            AddItem(avatarWeight);
            weightDic[avatarWeight.avatar_id] = avatarWeight;
        }
    }

    private void AddItem(IMP_AvatarWeight item)
    {
        if (!avatarWeightDic.ContainsKey(item.bg_id))
        {
            avatarWeightDic[item.bg_id] = new List<IMP_AvatarWeight>();
        }
        avatarWeightDic[item.bg_id].Add(item);
    }

}
}
