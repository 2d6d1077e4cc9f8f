/*
 * Contract for the new activity item configs, read by activity id, mission id or level id.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface INewActivityConfigList : IUpdateable
    {
        bool IsHasActivityId(int activityId);
        List<NewActivityItemConfig> GetConfigListByActivityId(int activityId);
        List<NewActivityItemConfig> GetConfigListByActivityIdForRewardCount(int activityId);
        List<NewActivityItemConfig> GetConfigListByActivityRewardConfigs(int activityId);
        NewActivityItemConfig GetItemConfigByMissionId(int missionId);
        int GetActivityIdByLevelId(int levelId);
        List<StringPair> GetLevelRangeByActivityId(int activityId);
    }
}
