/*
 * Stores mission progress as one int per mission id, with the state in the millions (value /
 * 1000000) and the parameter below that (value % 1000000). Update and Export move only this
 * dictionary through a JSON node; there is no day reset, and ResetMissionData is the only way to
 * clear all entries. The counting helpers read through GetMissionData, so they add a 0 entry for
 * every listed id not yet stored.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class PayCheckMissionData
    {
        public Dictionary<int, int> missionDoneData = new Dictionary<int, int>();

        private const string Mission_DONE_DATA = "Mission_DONE_DATA";

        private const string Mission_FRESH_TIME = "Mission_FRESH_TIME";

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
        /// Keeps the parameter and replaces the state; e.g. 250 with state 1 becomes 1000250, and
        /// setting state 2 after that gives 2000250.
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
        /// An unknown id is stored as 0 before returning, and that entry is included in the next
        /// Export.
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


        /// <summary>
        /// Counts missions whose state is exactly 1; GetRewardOverTimeList returns those same
        /// configs, and GetDoneMissionNum counts state 1 or higher.
        /// </summary>
        public int GetRewardCount(IList<PayCheckItemConfig> missionList)
        {
            int rewardNum = 0;
            int state;
            foreach (PayCheckItemConfig config in missionList)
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
        /// Swaps in a new dictionary, so a reference to missionDoneData taken earlier keeps the old
        /// entries.
        /// </summary>
        public void ResetMissionData()
        {
            missionDoneData = new Dictionary<int, int>();
        }

        public List<PayCheckItemConfig> GetRewardOverTimeList(IList<PayCheckItemConfig> missionList)
        {
            List<PayCheckItemConfig> rewardOverTimeList = new List<PayCheckItemConfig>();
            int state;
            foreach (PayCheckItemConfig config in missionList)
            {
                state = GetMissionData(config.id);
                if (state / 1000000 == 1)
                {
                    rewardOverTimeList.Add(config);
                }
            }
            return rewardOverTimeList;
        }

        public int GetDoneMissionNum(IList<PayCheckItemConfig> missionList)
        {
            int doneNum = 0;
            foreach (PayCheckItemConfig config in missionList)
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
