/*
 * Reads one online-time mission from JSON, using empty strings when the text keys are absent.
 */
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
    public class OnLineItemConfig
    {
        public int id { get; set; }
        public int time { get; set; }
        public int rewardId { get; set; }
        public int dayOfWeek { get; set; }
        public string tips { get; set; }
        public string btnName { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");
            // Scaled by 60, so a JSON time of 5 is stored as 300.
            time = data.GetInt("time") * 60;
            rewardId = data.GetInt("reward_id");
            tips = data.GetString("mission", "");
            btnName = data.GetString("btn_name", "");
            dayOfWeek = data.GetInt("day_of_week");
            // Day 7 is stored as 0, so days 1 to 7 become 1 to 6 and 0.
            dayOfWeek = (dayOfWeek == 7 ? 0 : dayOfWeek);
        }
    }
}
