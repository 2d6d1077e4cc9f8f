/*
 * Loads activity mission entries from the "content" collection in source order and answers queries
 * over them by activity id, mission id, entry type and level. ActivityIdList is rebuilt alongside
 * ActivityItemDatas in the same Update so the two stay consistent, and every query scans the full
 * list linearly.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class NewActivityConfigList : INewActivityConfigList, IUpdateable
    {

        public List<NewActivityItemConfig> ActivityItemDatas { get; private set; }
        public List<int> ActivityIdList { get; private set; }

        /// <summary>
        /// Both lists are created here and only cleared afterwards, so callers holding them see the
        /// refreshed contents after each Update.
        /// </summary>
        public NewActivityConfigList() : base()
        {
            this.ActivityItemDatas = new List<NewActivityItemConfig>();
            this.ActivityIdList = new List<int>();
        }

        public void Update(JSONNode data)
        {
            ActivityItemDatas.Clear();
            ActivityIdList.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                NewActivityItemConfig newActivityData = new NewActivityItemConfig();
                newActivityData.Update(item);
                ActivityItemDatas.Add(newActivityData);
                // Keeps each activity id once, in first-seen order.
                if (!ActivityIdList.Contains(newActivityData.activityId))
                {
                    ActivityIdList.Add(newActivityData.activityId);
                }
            }
        }

        public bool IsHasActivityId(int activityId)
        {
            return ActivityIdList.Contains(activityId);
        }

        public List<NewActivityItemConfig> GetConfigListByActivityId(int activityId)
        {
            var result = new List<NewActivityItemConfig>();
            foreach (var item in ActivityItemDatas)
            {
                if(item.activityId == activityId)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public List<NewActivityItemConfig> GetConfigListByActivityIdForRewardCount(int activityId)
        {
            var result = new List<NewActivityItemConfig>();
            foreach (var ed in ActivityItemDatas) {
                if (ed.activityId == activityId) {
                    // Keeps types 1 and 4 outright, and type 2 only when LevelType.IsEventLevel
                    // accepts startLevelId minus one.
                    if (ed.type == 1 
                        || ed.type == 4 
                        || (ed.type == 2 && LevelType.IsEventLevel(ed.startLevelId - 1)))
                    {
                        result.Add(ed);
                    }
                }
            }
            return result;
        }

        public List<NewActivityItemConfig> GetConfigListByActivityRewardConfigs(int activityId)
        {
            var result = new List<NewActivityItemConfig>();
            foreach (var ed in ActivityItemDatas) {
                // Keeps only entries of type 8 for the given activity.
                if (ed.activityId == activityId && ed.type == 8) {
                    result.Add(ed);
                }
            }
            return result;
        }

        public NewActivityItemConfig GetItemConfigByMissionId(int missionId) {
            NewActivityItemConfig config = null;
            foreach (var ed in ActivityItemDatas) {
                // Returns the first entry with that id, or null.
                if (ed.id == missionId) {
                    config = ed;
                    break;
                }
            }
            return config;
        }

        public List<NewActivityItemConfig> GetConfigListSerialLevel() {
            var result = new List<NewActivityItemConfig>();
            foreach (var ed in ActivityItemDatas) {
                // Looks across every activity, not just one. The level id is passed minus one, as
                // in the reward-count query.
                if (ed.type == 2 && LevelType.IsSerialLevel(ed.startLevelId - 1)) {
                    result.Add(ed);
                }
            }
            return result;
        }

        public int GetActivityIdByLevelId(int levelId) {
            foreach (var ed in ActivityItemDatas) {
                // The first entry of any type whose inclusive start-to-end range covers levelId
                // decides the result; 0 means none.
                if (ed.startLevelId <= levelId && ed.endLevelId >= levelId) {
                    return ed.activityId;
                }
            }
            return 0;
        }

        public List<StringPair> GetLevelRangeByActivityId(int activityId) {
            var levelIds = new List<int>();
            var levelRanges = new List<StringPair>();
            foreach (var ed in ActivityItemDatas) {
                if(ed.activityId == activityId && ed.type == 2) {
                    // Collects each level id once across all type-2 entries; an entry whose end is
                    // below its start adds nothing.
                    for (int i = ed.startLevelId; i <= ed.endLevelId; i++) {
                        if (!levelIds.Contains(i)) {
                            levelIds.Add(i);
                        }
                    }
                }
            }
            levelIds.Sort((a,b)=> {
                return a.CompareTo(b);
            });
            // With no type-2 entries this returns an empty list, which also keeps levelIds[0] from
            // being read.
            if (levelIds.Count == 0) {
                return levelRanges;
            }
            var start = levelIds[0];
            // Splits the sorted ids wherever the gap exceeds one. Ids 1 to 5 plus 8 and 9 give the
            // pairs ("1","5") and ("8","9"), and the last pair is added after the loop.
            for (int i = 0; i < levelIds.Count - 1; i++)
            {
                if (levelIds[i + 1] - levelIds[i] > 1)
                {
                    levelRanges.Add(new StringPair(start.ToString(), levelIds[i].ToString()));
                    start = levelIds[i + 1];
                }
            }
            levelRanges.Add(new StringPair(start.ToString(), levelIds[levelIds.Count - 1].ToString()));
            return levelRanges;
        }
    }
}
