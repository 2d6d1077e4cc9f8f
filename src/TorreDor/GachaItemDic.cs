/*
 * Stores prize-pool entries by theme and turns each theme's weights into cumulative ranges out of
 * 10000 for drawing. Update fills the theme map and drops every cached list. GetGachaItemsByPoolID
 * then builds a theme's list on first use, stamping endPercent on each kept item and recording the
 * total weight of first-draw items in theme_rate_map. GetRandomPercent feeds GetGachItemByPercent,
 * and GetFirstGachItem draws only among first-draw items, so both rely on that cache being built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;
using System;
using Alsanor.Utils;
using Random = UnityEngine.Random;

namespace TorreDor
{
    public class GachaItemDic : IGachaItemDic, IUpdateable
    {
        /// <summary>
        /// Scale of the cumulative ranges: running weight totals above this are left out of a
        /// theme's list, and GetRandomPercent draws below it.
        /// </summary>
        private const int RATION_BASE = 10000;

        /// <summary>
        /// Cache of each theme's kept items in build order, filled lazily by GetGachaItemsByPoolID
        /// and emptied by Update.
        /// </summary>
        private Dictionary<int, List<IGachaItem>> _themeItemDic = new Dictionary<int, List<IGachaItem>>();

        private Dictionary<int, List<IGachaItem>> themeItemDic
        {
            get { return this._themeItemDic; }
        }

        private Dictionary<int, Dictionary<int, IGachaItem>> _gachaItemDic = new Dictionary<int, Dictionary<int, IGachaItem>>();

        private Dictionary<int, Dictionary<int, IGachaItem>> gachaItemDic
        {
            get { return this._gachaItemDic; }
        }

        /// <summary>
        /// Per theme, the sum of percent over kept items with isFirst set; this is the exclusive
        /// upper bound for GetFirstGachItem's draw.
        /// </summary>
        private Dictionary<int, int> theme_rate_map = new Dictionary<int, int>();

        private List<IGachaItem> allGachaItems = new List<IGachaItem>();

		public IGachaItem GetGachaItemByID(int themeID, int id)
		{
			IGachaItem ret = null;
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
        /// Returns the first kept item whose endPercent is at least the given value, or null when
        /// the value lies above the last range. With ends 4000 and 9000, a value of 4000 gives the
        /// first item and 4001 the second.
        /// </summary>
        public IGachaItem GetGachItemByPercent(int themeID, int percent)
        {
            IList<IGachaItem> gachaItemList = this.GetGachaItemsByPoolID(themeID);

            for (int i = 0; i < gachaItemList.Count; i++)
			{
                IGachaItem gachaItem = gachaItemList[i];
                if(gachaItem.endPercent >= percent)
                {
                    return gachaItem;
                }
			}
            return null;
        }

        public IGachaItem GetFirstGachItem(int themeID)
		{
            if (!theme_rate_map.ContainsKey(themeID))
			{
                GetGachaItemsByPoolID(themeID);
			}
            
            // Draws from 0 up to but excluding the first-draw weight total. For first-draw
            // percents 300 and 700 the total is 1000, so a draw of 299 lands in the first item and
            // 300 in the second.
            int first_total;
            theme_rate_map.TryGetValue(themeID, out first_total);
            int randomPercent = UnityEngine.Random.Range(0, first_total);
            IList<IGachaItem> gachaItemList = this.GetGachaItemsByPoolID(themeID);
            int end_percent = 0;
            for (int i = 0; i < gachaItemList.Count; i++)
            {
                IGachaItem gachaItem = gachaItemList[i];

                // Non-first items are skipped without adding to the running total, so the ranges
                // here cover first-draw items only.
                if(!gachaItem.isFirst)
                {
                    continue;
                }

                end_percent += gachaItem.percent;
                if (randomPercent < end_percent)
                {
                    return gachaItem;
                }
            }
            return null;
        }

        public List<int> GetGachaItemIDsByPoolID(int themeID)
		{
			List<int> gachaItemIDSet = new List<int>();
            IList<IGachaItem> gachaItemList = this.GetGachaItemsByPoolID(themeID);
            for (int i = 0; i < gachaItemList.Count; i++)
            {
                gachaItemIDSet.Add(gachaItemList[i].item_id);
            }
            return gachaItemIDSet;
        }

        public int GetRandomPercent()
        {
            // Unity's int Range excludes the upper bound, so this yields 1 to 9999.
            return Random.Range(1, RATION_BASE);
        }

        public List<IGachaItem> GetGachaItemsByPoolID(int themeID)
        {
            // Built once per theme; later calls return the same cached list until Update clears
            // it.
            if (!themeItemDic.ContainsKey(themeID))
            {
                int endPercent = 0;
                int first_gacha_percent = 0;
                List<IGachaItem> itemList = new List<IGachaItem>();
                if (!gachaItemDic.ContainsKey(themeID))
                {
                    UnityEngine.Debug.LogError("cannot find gacha themeID in gachaItemDic, themeID = "+themeID);
                    // An unknown theme returns an empty list that is not cached, so theme_rate_map
                    // gets no entry for it.
                    return itemList;
                }
                foreach (var item in gachaItemDic[themeID].Values)
                {
                    // The total grows before the filter, so an item that pushes it past 10000 is
                    // dropped, and so is every later item because the total stays over. Percents
                    // 4000, 5000, 2000 give ends 4000 and 9000 and drop the third. Zero-weight
                    // items add nothing and are left out.
                    endPercent += item.percent;
                    if (item.percent > 0 && endPercent <= RATION_BASE)
                    {
                        item.endPercent = endPercent;
                        itemList.Add(item);
                        if (item.isFirst)
                        {
                            first_gacha_percent += item.percent;
                        }
                    }
                }

                this.theme_rate_map[themeID] = first_gacha_percent;
                themeItemDic[themeID] = itemList;
            }

            return themeItemDic[themeID];
        }

        public void Update(JSONNode data)
        {
            // Clearing themeItemDic forces every theme's cumulative list and first-draw total to
            // be rebuilt from the new data.
            gachaItemDic.Clear();
            themeItemDic.Clear();
            theme_rate_map.Clear();
            allGachaItems.Clear();
            foreach (var item in data.GetCollection("content"))
            {
                var gachaItem = new GachaItem();
                gachaItem.Update(item);
                this.AddGachaItem(gachaItem);
                this.allGachaItems.Add(gachaItem);
            }
        }

        public List<IGachaItem> GetAllGachaItems()
		{
            return allGachaItems;
		}

        private void AddGachaItem(IGachaItem gachaItem)
        {
            var themeId = gachaItem.theme_id;
            if (gachaItemDic.ContainsKey(themeId))
            {
                gachaItemDic[themeId][gachaItem.item_id] = gachaItem;
            }
            else
            {
                var dic = new Dictionary<int, IGachaItem>();
                gachaItemDic[themeId] = dic;
                dic[gachaItem.item_id] = gachaItem;
            }
        }

        /// <summary>
		/// 获取随机排序好的扭蛋奖池
		/// </summary>
		/// <returns>The gacha random items exclude.</returns>
		/// <param name="excludeItems">Exclude items.</param>
		public List<int> GetGachaRandomItemsExclude(int themeID, List<int> excludeItems)
		{
			// GetGachaItemIDsByPoolID returns a new list, so the removals below leave the cached
			// pool untouched. Each Remove drops only the first matching id.
			var resLists = GetGachaItemIDsByPoolID(themeID);
            for (int i = 0; i < excludeItems.Count; i++)
            {
                resLists.Remove(excludeItems[i]);
            }
            resLists.Shuffle();

            return resLists;
        }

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

        /// <summary>
        /// Lists only the themes whose cumulative list has been built since the last Update, not
        /// every theme that was loaded.
        /// </summary>
        public List<int> GetAllGachaPoolID()
        {
            List<int> ret = new List<int>();
            ret.AddRange(this.themeItemDic.Keys);
            return ret;
        }
    }
}
