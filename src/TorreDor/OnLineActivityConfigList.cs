/*
 * Loads daily online-time missions into seven day buckets, 0 to 6, and into one flat list. The
 * current day, 1 unless changed, picks which bucket DailyMissionConfigs returns. GetItemById
 * searches the flat list and returns the first matching id, or null.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
    public class OnLineActivityConfigList : IOnLineActivityConfigList, IUpdateable
    {
        private List<OnLineItemConfig> _allDailyMissionConfigs = new List<OnLineItemConfig>();
        private Dictionary<int, List<OnLineItemConfig>> _dailyMissionConfigs = new Dictionary<int, List<OnLineItemConfig>>();

        public int dayOfWeek { get; set; }

        public List<OnLineItemConfig> AllDailyMissionConfigs
        {
            get { return _allDailyMissionConfigs; }
        }

        /// <summary>
        /// Indexes the bucket directly, so before Update, or with a day outside 0 to 6, the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public List<OnLineItemConfig> DailyMissionConfigs
        {
            get { return _dailyMissionConfigs[dayOfWeek]; }
        }

        public OnLineActivityConfigList()
        {
            dayOfWeek = 1;
        }

        public OnLineItemConfig GetItemById(int id)
        {
            OnLineItemConfig onLineItemConfig = null;
            foreach (OnLineItemConfig config in AllDailyMissionConfigs)
            {
                if (config.id == id)
                {
                    onLineItemConfig = config;
                    break;
                }
            }

            return onLineItemConfig;
        }


        public void Update(JSONNode data)
        {

            _dailyMissionConfigs.Clear();
            _allDailyMissionConfigs.Clear();
            for (int i = 0; i < 7; i++)
            {
                _dailyMissionConfigs[i] = new List<OnLineItemConfig>();
            }

            foreach (JSONNode item in data.GetCollection("content"))
            {
                OnLineItemConfig onLineItemConfig = new OnLineItemConfig();
                onLineItemConfig.Update(item);

                var dayOfWeek = onLineItemConfig.dayOfWeek;
                // An out-of-range day skips only this entry; entries after it are still
                // added to both lists.
                if (dayOfWeek < 0 || dayOfWeek > 6)
                    continue;


                _allDailyMissionConfigs.Add(onLineItemConfig);
                _dailyMissionConfigs[dayOfWeek].Add(onLineItemConfig);
            }
        }
    }

 
}
