/*
 * Keeps event shop items in a dictionary keyed by item id, rebuilt on each Update. Callers can
 * look items up by id or filter them by event and count.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
namespace TorreDor
{
    public class EventShopItemList : IEventShopItemList
    {
        private Dictionary<int, IEventShopItem> shopDic = new Dictionary<int, IEventShopItem>();


        /// <summary>
        /// Scans every value and compares its id instead of indexing by key; it returns null when
        /// no item matches.
        /// </summary>
        public IEventShopItem GetItemByID(int id)
        {
            foreach (var item in shopDic)
            {
                var dicItem = item.Value;
                if (dicItem.id == id)
                {
                    return dicItem;
                }
            }

            return null;
        }

        /// <summary>
        /// First keeps the event's items whose num is at most the given num. If none qualify, it
        /// returns every item of that event instead. For example, items with num 1, 3 and 5 and num
        /// 0 yield all three. The order follows the dictionary's enumeration.
        /// </summary>
        public List<IEventShopItem> GetItemsByEventID(int eventId, int num)
        {
            List<IEventShopItem> resultList = new List<IEventShopItem>();
            foreach (var item in shopDic)
            {
                var dicItem = item.Value;
                if ((dicItem.eventID == eventId) && (dicItem.num <= num))
                {
                    resultList.Add(dicItem);
                }
            }

            if (resultList.Count == 0)
            {
                foreach (var item in shopDic)
                {
                    var dicItem = item.Value;
                    if ((dicItem.eventID == eventId))
                    {
                        resultList.Add(dicItem);
                    }
                }
            }

            return resultList;
        }

        public void Update(JSONNode data)
        {
            shopDic.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                IEventShopItem bainfo = new EventShopItem();
                bainfo.Update(item);
                // A duplicate id replaces the earlier item.
                shopDic[bainfo.id] = bainfo;
            }
        }
    }
}
