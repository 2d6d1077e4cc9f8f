/*
 * Holds event prize-draw entries grouped by theme, loaded from a JSON "content" array, and draws
 * one entry from a list by weight. Update rebuilds the theme-to-item-id map and also appends each
 * entry to a flat list that GetAllGachaItems returns. Lookups by theme and id log an error and
 * return null when either key is missing. GetGachaItemsByActivityId indexes the theme directly
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;
using System;
using Random = UnityEngine.Random;

namespace TorreDor
{
    public class EventGachaItemDic : IEventGachaItemDic, IUpdateable
    {
        /// <summary>
        /// Outer key is theme_id and inner key is item_id; a later entry with the same pair
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<int, Dictionary<int, IEventGachaItem>> _gachaItemDic = new Dictionary<int, Dictionary<int, IEventGachaItem>>();

        private Dictionary<int, Dictionary<int, IEventGachaItem>> gachaItemDic
        {
            get { return this._gachaItemDic; }
        }

        private List<IEventGachaItem> allGachaItems = new List<IEventGachaItem>();

		public IEventGachaItem GetGachaItemByID(int themeID, int id)
		{
			IEventGachaItem ret = null;
            if (gachaItemDic.ContainsKey(themeID))
            {
                var theme = gachaItemDic[themeID];
                if (theme.ContainsKey(id))
                {
                    ret = theme[id];
                }
                else
                {
                    Log.Error("GachaItemDic error: can't find gacha by id=" + id);
                }
            }
            else
            {
                Log.Error("GachaItemDic error: can't find gacha by theme id=" + themeID);
            }
			return ret;
		}

        /// <summary>
        /// Weighted pick: sums every percent, draws an int from 1 up to and including the sum, then
        /// walks a running total and returns the first item whose total reaches the draw. For
        /// percents 30 and 70 the sum is 100 and the draw is 1–100, so 1–30 gives the first item and
        /// 31–100 the second.
        /// </summary>
        public IEventGachaItem GetRandomItemByList(List<IEventGachaItem> inputList)
        {
            int sumPercent = 0;
            foreach (var item in inputList)
            {
                sumPercent += item.percent;
            }
            int randomPercentage = Random.Range(1, sumPercent + 1);
            int tempPercentage = 0;
            for (int i = 0; i < inputList.Count; i++)
            {
                var item = inputList[i];
                tempPercentage += item.percent;

                if (tempPercentage >= randomPercentage)
                {
                    return item;
                }
            }
            // Reached only when no running total reaches the draw, in which case the first item is
            // returned.
            return inputList[0];
        }

        public List<IEventGachaItem> GetGachaItemsByActivityId(int themeID)
        {
            var gachaItemList = new List<IEventGachaItem>();
            foreach (var item in gachaItemDic[themeID].Values)
            {
                gachaItemList.Add(item);
            }

            return gachaItemList;
        }

        public void Update(JSONNode data)
        {
            // Both the theme map and allGachaItems are reset before loading.
            gachaItemDic.Clear();
            this.allGachaItems.Clear();
            foreach (var item in data.GetCollection("content"))
            {
                var gachaItem = new EventGachaItem();
                gachaItem.Update(item);
                this.AddGachaItem(gachaItem);
                this.allGachaItems.Add(gachaItem);
            }
        }

        public List<IEventGachaItem> GetAllGachaItems()
		{
            return allGachaItems;
		}

        private void AddGachaItem(IEventGachaItem gachaItem)
        {
            var themeId = gachaItem.theme_id;
            if (gachaItemDic.ContainsKey(themeId))
            {
                gachaItemDic[themeId][gachaItem.item_id] = gachaItem;
            }
            else
            {
                var dic = new Dictionary<int, IEventGachaItem>();
                gachaItemDic[themeId] = dic;
                dic[gachaItem.item_id] = gachaItem;
            }
        }

        /// <summary>
        /// Searches every theme for the first entry with this item id and returns its theme_id, or
        /// -1 when none matches. If the same id appears in several themes, the result follows
        /// dictionary enumeration order.
        /// </summary>
        public int GetThemeIDByID(int id)
        {
            if (this.gachaItemDic == null)
            {
                return -1;
            }

            foreach(var themeGachaItemDic in this.gachaItemDic)
            {
                foreach (var gachaItemInfo in themeGachaItemDic.Value)
                {
                    if(gachaItemInfo.Value.item_id == id)
                    {
                        return gachaItemInfo.Value.theme_id;
                    }
                }
            }

            return -1;
        }
    }
}
