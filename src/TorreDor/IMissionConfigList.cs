/*
 * Contract for the mission configs: all missions, united missions and the daily missions of the
 * current day of week, looked up by id or type; UpdateFromServer applies an activity's missions.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMissionConfigList : IUpdateable
    {
        List<IMissionConfig> MissionConfigs { get; }
        List<IMissionConfig> UnitedMissions { get; }
        List<IMissionConfig> AllDailyMissionConfigs { get; }
        List<IMissionConfig> DailyMissionConfigs { get; }
        int missionAllDoneId { get; }
        int dayOfWeek { get; set; }

        IMissionConfig GetMission(int id);
        List<IMissionConfig> GetMissionListByType(int type);
        void UpdateFromServer(IActivity activity);
    }
}
