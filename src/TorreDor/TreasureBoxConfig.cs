/*
 * Reads one treasure-box entry from JSON: its box, its weight for random picking, its reward id
 * and how often it can be gained. TreasureBoxList treats a repeat_gain of zero or less as no
 * limit.
 */
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor 
{
    public class TreasureBoxConfig : ITreasureBox, IUpdateable
    {
        public int id { get; set; }
        public int boxId { get; set; }
        public int weight { get; set; }
        public int repeat_gain { get; set; }
        public int rewardId { get; set; }

        public void Update(JSONNode data)
        {
            boxId = data.GetInt("boxid", 0);
            repeat_gain = data.GetInt("repeat_gain",0);
            weight = data.GetInt("weight", 0);
            id = data.GetInt("id", 0);
            rewardId = data.GetInt("rewardid", 0);

        }
    }
}
