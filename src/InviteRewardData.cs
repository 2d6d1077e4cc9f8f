/*
 * Holds two three-slot invitation reward arrays. Update fills them from a JSON node whose two
 * string fields each hold a serialized int array, and Export turns them back into the same two
 * keyed JSON strings.
 */
using System.Collections.Generic;
using calmefen;
using calmefen.Base;
using UnityEngine;
using Facebook.Unity;
using Alsanor.Foundation.Json;

/// <summary>
/// 邀请返奖数据
/// </summary>
public class InviteRewardData
{
    const string INVITE_NUM_REWARD = "INVITE_NUM_REWARD";
    const string INVITE_LEVEL_REWARD = "INVITE_LEVEL_REWARD";

    public int[] friendNumReward = new int[3];
    public int[] friendLevelReward = new int[3];

    public void Update(JSONNode data)
    {
        var tRewardData = JSON.Deserialize<int[]>(data.GetString(INVITE_NUM_REWARD));
        var tRewardLevelData = JSON.Deserialize<int[]>(data.GetString(INVITE_LEVEL_REWARD));
        UpdateArray(tRewardData, friendNumReward);
        UpdateArray(tRewardLevelData, friendLevelReward);
    }

    void UpdateArray(int[] list, int[] arr)
    {
        // Copies into the existing array one element at a time. An incoming list longer than three
        // throws IndexOutOfRangeException, and a shorter one leaves the remaining slots unchanged.
        for (int i = 0; i < list.Length; ++i)
        {
            int val = list[i];
            arr[i] = val;
        }
    }

    public IDictionary<string, string> Export()
    {
        return new Dictionary<string, string>()
        {
            { INVITE_NUM_REWARD, JSON.Serialize(friendNumReward) },
            { INVITE_LEVEL_REWARD, JSON.Serialize(friendLevelReward) }
        };
    }
}
