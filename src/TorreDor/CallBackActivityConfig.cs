/*
 * Reads a callback activity's id, five reward mail item strings, a reward item id, a picture name,
 * an unlock level and an off time from the entries of the JSON "content" collection.
 */
using Alsanor.Foundation.Json;
namespace TorreDor
{
    public class CallBackActivityConfig : ICallBackActivityConfig
    {
        public int id { get; private set; }
        public string rewardMailItemMid_1 { get; private set; }
        public string rewardMailItemMid_2 { get; private set; }
        public string rewardMailItemMid_3 { get; private set; }
        public string rewardMailItemMid_4 { get; private set; }
        public string rewardMailItemMid_5 { get; private set; }

        public int rewardItem_id { get; private set; }
        public string showPicUrl { get; private set; }
        public int unLockLevel { get; private set; }
        public int offTime { get; private set; }

        /// <summary>
        /// Every property is overwritten for each entry, so after the loop all the values come from
        /// the last entry. An empty collection leaves the previous values untouched. The reward
        /// item id falls back to -1, while the other integers fall back to 0.
        /// </summary>
        public void Update(JSONNode data)
        {
            foreach (JSONNode node in data.GetCollection("content"))
            {
                id = node.GetInt("id", 0);
                rewardMailItemMid_1 = node.GetString("item_mid_1");
                rewardMailItemMid_2 = node.GetString("item_mid_2");
                rewardMailItemMid_3 = node.GetString("item_mid_3");
                rewardMailItemMid_4 = node.GetString("item_mid_4");
                rewardMailItemMid_5 = node.GetString("item_mid_5");
                rewardItem_id = node.GetInt("item_reward_id", -1);
                showPicUrl = node.GetString("pic_name");
                unLockLevel = node.GetInt("unlock_level", 0);
                // The default product evaluates to 2,592,000.
                offTime = node.GetInt("off_time", 60 * 24 * 30 * 60); //30 days
            }
        }
    }
}
