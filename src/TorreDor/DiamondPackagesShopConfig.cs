/*
 * Parses diamond shop packages from the JSON "content" collection into a list and hands callers a
 * read-only view of it. Each Update clears the list before adding the parsed entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
namespace TorreDor
{
    public class DiamondPackagesShopConfig : IDiamondPackagesShopConfig
    {

        /// <summary>
        /// One package: its bag id, purchase limit, two prices and exactly four reward item ids.
        /// </summary>
        public class DiamondPackagedShopConfigInfo
        {
            public int bagID;
            public int limitBuyCount;
            public int priceDiamond;
            public int priceDiscount;
            public List<int> itemsRewardID = new List<int>();
        }

        public List<DiamondPackagedShopConfigInfo> _packagesInfo = new List<DiamondPackagedShopConfigInfo>();

        public void Update(JSONNode data)
        {
            _packagesInfo.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                DiamondPackagedShopConfigInfo shopConfigItem = new DiamondPackagedShopConfigInfo();
                shopConfigItem.bagID = item.GetInt("bag_id", 0);
                shopConfigItem.limitBuyCount = item.GetInt("item_limitednum", 0);
                shopConfigItem.priceDiamond = item.GetInt("price_diamond", 0);
                shopConfigItem.priceDiscount = item.GetInt("price_discount", 0);
                // All four slots are always added, so a package with fewer rewards carries 0 for
                // each missing id, and consumers must skip those zeros.
                shopConfigItem.itemsRewardID.Add(item.GetInt("item1_reward_id", 0));
                shopConfigItem.itemsRewardID.Add(item.GetInt("item2_reward_id", 0));
                shopConfigItem.itemsRewardID.Add(item.GetInt("item3_reward_id", 0));
                shopConfigItem.itemsRewardID.Add(item.GetInt("item4_reward_id", 0));

                _packagesInfo.Add(shopConfigItem);
            }
        }

        /// <summary>
        /// AsReadOnly wraps the live list rather than copying it, so the view also shows the
        /// contents loaded by any later Update.
        /// </summary>
        public IList<DiamondPackagedShopConfigInfo> GetAllDiamondPackages()
        {
            return _packagesInfo.AsReadOnly();
        }
    }
}
