/*
 * Holds one ad entry read from a JSON node. Update overwrites every property from the node's keys,
 * so an instance reflects only the last node passed in.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    // 广告：最新媒体：mediaitem
    public class AdConfig : IAdConfig, IUpdateable
    {
        public int adID { get; private set; }

        public int times { get; set; }

        public int interval { get; set; }

        public bool isOpen { get; private set; }

        public int rewardID { get; private set; }

        public string mid { get; private set; }

        public void Update(JSONNode data)
        {
            adID = data.GetInt("adid");
            times = data.GetInt("times");
            // 单位：秒
            interval = data.GetInt("interval", 3) * 60 - 1;
            int open = data.GetInt("open");
            isOpen = open > 0 ? true : false;
            rewardID = data.GetInt("reward");
            mid = data.GetString("mid");
        }
    }
}
