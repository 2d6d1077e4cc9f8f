/*
 * Keeps ad entries keyed by their ad id and rebuilds them from the "content" collection on each
 * Update. It also answers whether any ad can still be shown.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    // 广告：最新媒体：mediaitem
    public class AdConfigDic : IAdConfigDic, IUpdateable
    {
        private Dictionary<int, AdConfig> _dic = new Dictionary<int, AdConfig>();
        public Dictionary<int, AdConfig> dic
        {
            get
            {
                return _dic;
            }
        }
        
        public IAdConfig GetAdConfig(int adID)
        {
            // The dictionary indexer throws KeyNotFoundException for an id not loaded by the last
            // Update.
            return dic[adID];
        }

        public void Update(JSONNode data)
        {
            // Clearing first drops ads absent from the new data. When two entries share an adid,
            // the later one replaces the earlier.
            dic.Clear();
            foreach (JSONNode part in data.GetCollection("content"))
            {
                AdConfig adConfig = new AdConfig();
                adConfig.Update(part);
                dic[adConfig.adID] = adConfig;
            }
        }

        public bool IsAdOn()
        {
            // Returns true as soon as one ad is open with times above zero; an empty dictionary
            // yields false.
            foreach (var key in dic.Keys)
            {
                var ad = dic[key];
                if (ad.isOpen && ad.times > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
