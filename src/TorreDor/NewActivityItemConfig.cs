/*
 * Holds one activity mission entry copied from a JSON node. Update overwrites every property, and
 * NewActivityConfigList filters these entries by activityId, type and the start-to-end level
 * range.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class NewActivityItemConfig
    {
        public int id { get; set; }
        public int activityId { get; set; }
        public int preMissionId { get; set; }
        public int type { get; set; }
        public int levelCount { get; set; }
        public int star { get; set; }
        public int startLevelId { get; set; }
        public int endLevelId { get; set; }
        public int time { get; set; }
        public int SN { get; set; }
        public int rewardCount { get; set; }
        public string mailId { get; set; }

        /// <summary>
        /// 活动中任务的描述
        /// </summary>
        public string desc { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");
            activityId = data.GetInt("activityid");
            preMissionId = data.GetInt("premissionid");
            type = data.GetInt("type");
            // levelCount comes from the "count" key, startLevelId and endLevelId from "start" and
            // "end", and SN from "sn".
            levelCount = data.GetInt("count");
            star = data.GetInt("star");
            startLevelId = data.GetInt("start");
            endLevelId = data.GetInt("end");
            time = data.GetInt("time");
            SN = data.GetInt("sn");
            rewardCount = data.GetInt("rewardcount");
            mailId = data.GetString("mailid");
            desc = data.GetString("desc");
        }
    }
}
