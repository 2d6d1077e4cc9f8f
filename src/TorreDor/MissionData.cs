/*
 * Keeps each mission's progress as one int per mission id, split into a state (value / 1000) and a
 * parameter (value % 1000), plus the date the daily missions were last refreshed. Update reads
 * both back from a JSON node and Export writes them under the same two keys, so saving and loading
 * restores the same values. CheckIsNewDay runs its check at most once every 10 seconds and, when
 * the calendar day has moved past the stored one, resets every daily mission entry to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MissionData
    {
        public Dictionary<int, int> missionDoneData = new Dictionary<int, int>();

        /// <summary>
        /// Date of the last daily reset, persisted as "year?dayOfYear?dayOfWeek".
        /// </summary>
        public int freshYear;
        public int freshDayOfYear;
        public int freshDayOfWeek;

        private const string Mission_DONE_DATA = "Mission_DONE_DATA";

        private const string Mission_FRESH_TIME = "Mission_FRESH_TIME";

        /// <summary>
        /// Starts at negative infinity, so the first call to CheckIsNewDay always runs its check.
        /// </summary>
        private float lastCheckTime = float.NegativeInfinity;

        public void Update(JSONNode data)
        {
            freshDayOfWeek = 0;
            missionDoneData = JSON.Deserialize<Dictionary<int, int>>(data.GetString(Mission_DONE_DATA));
            // A missing entry falls back to zeros, and an older two-field value keeps
            // freshDayOfWeek at the 0 set above.
            var timeData = data.GetString(Mission_FRESH_TIME, "0?0?0").Split('?');
            freshYear = int.Parse(timeData[0]);
            freshDayOfYear = int.Parse(timeData[1]);
            if (timeData.Length > 2)
            {
                freshDayOfWeek = int.Parse(timeData[2]);
            }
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
        /// Replaces only the thousands part, so the parameter survives; e.g. stored 1037 with state
        /// 2 gives 37 + 2000 = 2037. Parameters must stay within 0..999 or they change the state.
        /// </summary>
        public void SetMissionState(int Mission_id, int state)
        {
            //0未载入 1完成未领取 2已领取
            SetMissionData(Mission_id, GetMissionData(Mission_id) % 1000 + state * 1000);
        }

        public int GetMissionState(int Mission_id)
        {
            return GetMissionData(Mission_id) / 1000;
        }

        public int GetMissionParam(int Mission_id)
        {
            return GetMissionData(Mission_id) % 1000;
        }

        /// <summary>
        /// Reading an unknown id inserts a 0 entry, so queries also grow the dictionary that Export
        /// saves.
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


        public bool CheckIsNewDay(IMissionConfigList missionConfigs)
        {
            IList<IMissionConfig> dailyMissionConfigs = missionConfigs.AllDailyMissionConfigs;
            if (UnityEngine.Time.realtimeSinceStartup - lastCheckTime < 10f)
            {
                return false;
            }
            lastCheckTime = UnityEngine.Time.realtimeSinceStartup;
            DateTime now = DateTime.Now;
            missionConfigs.dayOfWeek = freshDayOfWeek;
            int nowYear = now.Year;
            int nowDayOfYear = now.DayOfYear;
            // A new day needs a later year, or the same year with a larger day of year; e.g. day 3
            // of the next year passes, because the first test only stops equal years.
            if (nowDayOfYear <= freshDayOfYear && nowYear == freshYear)
            {
                return false;
            }
            if (nowYear < freshYear)
            {
                return false;
            }
            freshDayOfYear = now.DayOfYear;
            freshYear = now.Year;
            freshDayOfWeek = (int)now.DayOfWeek;

            missionConfigs.dayOfWeek = freshDayOfWeek;
            //params为0 表示任务未载入
            foreach (IMissionConfig config in dailyMissionConfigs)
            {
                // Writing 0 clears both the state and the parameter of every daily mission.
                SetMissionData(config.id, 0);
            }
            return true;
        }

        public int GetRewardCount(IList<IMissionConfig> missionList)
        {
            int rewardNum = 0;
            int state;
            foreach (IMissionConfig config in missionList)
            {
                state = GetMissionData(config.id);
                // Counts state 1 only, while GetDoneMissionNum below also counts states 2 and
                // above.
                if (state / 1000 == 1)
                {
                    rewardNum++;
                }
            }
            return rewardNum;
        }

        public int GetDoneMissionNum(IList<IMissionConfig> missionList)
        {
            int doneNum = 0;
            foreach (IMissionConfig config in missionList)
            {
                if (GetMissionData(config.id) / 1000 >= 1)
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
            offlineData[Mission_FRESH_TIME] = String.Format("{0}?{1}?{2}", freshYear, freshDayOfYear, freshDayOfWeek);
            return offlineData;
        }
    }
}
