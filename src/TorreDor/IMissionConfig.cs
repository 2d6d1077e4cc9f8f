/*
 * Contract for one mission of the missions_config table. goalType is the kind of progress
 * (MissionVO.mission_type) that counts for it; the mission is done when that progress reaches
 * goalPara1, and a non-zero goalPara2 limits it to progress with that parameter. missionType tells
 * an ordinary mission (0) from a daily one (1) and the daily "all done" mission (2), which belong
 * to dayOfWeek (0 Sunday to 6 Saturday).
 */
namespace TorreDor
{
    public interface IMissionConfig : IUpdateable
    {
        int id { get; set; }
        int missionType { get; set; }
        int goalType { get; set; }
        int goalPara1 { get; set; }
        int goalPara2 { get; set; }
        int dayOfWeek { get; set; }

        /// <summary>
        /// 1 when the mission only counts while a server activity turns it on.
        /// </summary>
        int isServerControl { get; set; }

        /// <summary>
        /// 1 for a united (shared) mission that a server activity lists by id.
        /// </summary>
        int isServerUnited { get; set; }

        /// <summary>
        /// Localisation key of the name; missionName holds the text once a view has looked it up.
        /// </summary>
        string missionKey { get; set; }
        string missionName { get; set; }

        /// <summary>
        /// Id of the reward (IRewardDic) given for the mission.
        /// </summary>
        int packId { get; set; }

        /// <summary>
        /// Multiplier of the reward amount, 1 unless a server activity raises it.
        /// </summary>
        int num_up_rate { get; set; }
    }
}
