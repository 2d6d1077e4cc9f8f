/*
 * Keeps mission progress packed into one int per id, with state = value / 1000000 and parameter =
 * value % 1000000, so the parameter range is 0 to 999999. JSON Update and Export carry just that
 * dictionary under one key. The counting and list helpers walk a config list and look up each id
 * through GetMissionData, which inserts zeros for unknown ids; ResetMissionData drops all entries
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class TotalCollectMissionData
    {
        public Dictionary<int, int> missionDoneData = new Dictionary<int, int>();

        private const string Mission_DONE_DATA = "Mission_DONE_DATA";

        private float lastCheckTime;

        public void Update(JSONNode data)
        {
            missionDoneData = JSON.Deserialize<Dictionary<int, int>>(data.GetString(Mission_DONE_DATA));
        }

        public void SetMissionData(int Mission_id, int data)
        {
            missionDoneData[Mission_id] = data;
        }

        public void RemoveMissionData(int Mission_id)
        {
            if (missionDoneData.ContainsKey(Mission_id))
            {
                missionDoneData.Remove(Mission_id);
            }
        }

        /// <summary>
        /// Example: a stored 4200 (state 0, parameter 4200) with state 1 becomes 1004200; the
        /// modulo discards the old state.
        /// </summary>
        public void SetMissionState(int Mission_id, int state)
        {
            SetMissionData(Mission_id, GetMissionData(Mission_id) % 1000000 + state * 1000000);
        }

        public int GetMissionState(int Mission_id)
        {
            return GetMissionData(Mission_id) / 1000000;
        }

        public int GetMissionParam(int Mission_id)
        {
            return GetMissionData(Mission_id) % 1000000;
        }

        /// <summary>
        /// Missing ids are written back as 0, so a lookup changes what Export saves.
        /// </summary>
        public int GetMissionData(int Mission_id)
        {
            if (missionDoneData.ContainsKey(Mission_id))
            {
                return missionDoneData[Mission_id];
            }
            missionDoneData[Mission_id] = 0;
            return 0;
        }


        public int GetRewardCount(IList<TotalCollectItemConfig> missionList)
        {
            int rewardNum = 0;
            int state;
            foreach (TotalCollectItemConfig config in missionList)
            {
                state = GetMissionData(config.id);
                if (state / 1000000 == 1)
                {
                    rewardNum++;
                }
            }
            return rewardNum;
        }

        /// <summary>
        /// Replaces the dictionary instead of clearing it, so earlier references to missionDoneData
        /// keep their entries.
        /// </summary>
        public void ResetMissionData()
        {
            missionDoneData = new Dictionary<int, int>();
        }

        /// <summary>
        /// Picks the configs in state 1, in missionList order; an empty list gives an empty result.
        /// </summary>
        public List<TotalCollectItemConfig> GetRewardOverTimeList(IList<TotalCollectItemConfig> missionList)
        {
            List<TotalCollectItemConfig> rewardOverTimeList = new List<TotalCollectItemConfig>();
            int state;
            foreach (TotalCollectItemConfig config in missionList)
            {
                state = GetMissionData(config.id);
                if (state / 1000000 == 1)
                {
                    rewardOverTimeList.Add(config);
                }
            }
            return rewardOverTimeList;
        }

        /// <summary>
        /// Any state of 1 or more counts as done, so a state-2 entry counts here but not in
        /// GetRewardCount.
        /// </summary>
        public int GetDoneMissionNum(IList<TotalCollectItemConfig> missionList)
        {
            int doneNum = 0;
            foreach (TotalCollectItemConfig config in missionList)
            {
                if (GetMissionData(config.id) / 1000000 >= 1)
                {
                    doneNum++;
                }
            }
            return doneNum;
        }

        public IDictionary<string, string> Export()
        {
            var offlineData = new Dictionary<string, string>();
            offlineData[Mission_DONE_DATA] = JSON.Serialize(missionDoneData);
            return offlineData;
        }
    }
}
