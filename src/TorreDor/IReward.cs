/*
 * Reward records keyed by an int id, a dictionary-based lookup over them, and a helper that grants
 * rewards by id. A reward's num can only be read while its other fields can be set. Mission reward
 * amounts are queried by mission id or by IMissionConfig.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
    public interface IReward : IUpdateable
    {
        int start { get; set; }
        int end { get; set; }
        int id { get; set; }
        int time { get; set; }
        string item { get; set; }
        int num { get; }
        int type { get; set; }
        string icon { get; set; }
        string name { get; set; }
        string desc { get; set; }
        string desc_key { get; set; }

        int GetMissionRewardNum(int missionID);
        int GetMissionRewardNum(IMissionConfig missionConfig);
    }

    public interface IRewardDic : IUpdateable
    {
        Dictionary<int, IReward> itemDic { get; }
        IReward GetItemByID(int id);
    }

    public interface IRewardHelper
    {
        void AddReward(int rewardId);
        /// <summary>
        /// showConfirm defaults to false, so callers that omit it pass false.
        /// </summary>
        void AddRewardByID(int rewardID,bool showConfirm = false);
    }
}
