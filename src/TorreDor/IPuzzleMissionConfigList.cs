/*
 * Updateable puzzle mission record and the list that holds such records, queried by an int type or
 * by picId. A mission pairs a picture id and total count with goal parameters, a count type, a min
 * and max level range, and item and mini id lists.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IPuzzleMissionConfig : IUpdateable
    {
        int id { get; set; }
        string desc { get; set; }
        string tips { get; set; }
        int missionType { get; set; }
        int picId { get; set; }
        int totalPic { get; set; }
        int goalPara1 { get; set; }
        List<int> goalPara2 { get; set; }
        int countType { get; set; }
        int minLevel { get; set; }
        int maxLevel { get; set; }
        /// <summary>
        /// avatarOnly is an int, not a bool.
        /// </summary>
        int avatarOnly { get; set; }
        List<int> items { get; set; }
        List<int> mini { get; set; }
    }

    public interface IPuzzleMissionConfigList : IUpdateable
    {
        IList<IPuzzleMissionConfig> puzzleMissionConfigs { get; }

        IList<IPuzzleMissionConfig> GetPuzzleMissionListByType(int type);
        IPuzzleMissionConfig GetPuzzleMission(int picId);

    }
}
