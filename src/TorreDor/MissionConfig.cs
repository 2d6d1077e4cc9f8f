/*
 * Reads one mission from the missions_config table. day_of_week runs 1 to 7 in the data and is
 * kept 0 to 6 with Sunday as 0, matching DayOfWeek. A mission read from nothing has id 0, no goal
 * and a reward multiplier of 1.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MissionConfig : IMissionConfig, IUpdateable
    {
        public int id { get; set; }
        public int missionType { get; set; }
        public int goalType { get; set; }
        public int goalPara1 { get; set; }
        public int goalPara2 { get; set; }
        public int dayOfWeek { get; set; }
        public int isServerControl { get; set; }
        public int isServerUnited { get; set; }
        public string missionKey { get; set; }
        public string missionName { get; set; }
        public int packId { get; set; }
        public int num_up_rate { get; set; }

        public MissionConfig()
        {
            missionKey = "";
            missionName = "";
            num_up_rate = 1;
        }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            missionType = data.GetInt("mission_type", 0);
            goalType = data.GetInt("goal_type", 0);
            goalPara1 = data.GetInt("para_1", 0);
            goalPara2 = data.GetInt("para_2", 0);
            dayOfWeek = data.GetInt("day_of_week", 0);
            dayOfWeek = (dayOfWeek == 7 ? 0 : dayOfWeek);
            isServerControl = data.GetInt("is_server_control", 0);
            isServerUnited = data.GetInt("is_server_united", 0);
            missionKey = data.GetString("desc", "");
            packId = data.GetInt("package", 0);
            num_up_rate = 1;
        }
    }
}
