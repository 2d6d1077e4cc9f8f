/*
 * Simulates a batch of prize draws for one theme and counts how often each item comes out. OnGacha
 * gives every item in the pool a count of zero. ResetAllItems then builds two parallel lists: item
 * IDs and their running percent totals. Each draw in GachaItem adds points and may strike the
 * drawn item from those lists. CheckPoint spends a full point bar on a weighted pick among the
 * items still listed. Counts are sorted most frequent first, and Write saves them as tab-separated
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using UnityEngine;
using Alsanor.Strange;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class GachaDebugMediator : Mediator<IGachaDebugView>
    {
        /// <summary>
        /// Point threshold. Once totalPoint reaches it, CheckPoint hands out an extra item and sets
        /// totalPoint back to zero.
        /// </summary>
        int TOTAL_POINT = 100;

        [Inject]
        public IThemeLevelList themeLeveList { get; set; }
        [Inject]
        public IGachaItemDic gachaItemDic { get; set; }

        /// <summary>
        /// Draw count per item ID. OnGacha must seed every ID here, because the ++ on an absent key
        /// throws.
        /// </summary>
        Dictionary<int, int> item_num_map = new Dictionary<int, int>();
        public override void OnRegister()
        {
            view.onGacha += OnGacha;
        }

        public override void OnRemove()
        {
            view.onGacha -= OnGacha;
        }

        string fileName = "gacha_debug.txt";

        int totalPoint = 0;

        /// <summary>
        /// Index i of allItemID pairs with the running total at index i of allPoint, so every
        /// removal must hit both lists at the same index.
        /// </summary>
        List<int> allItemID;
        List<int> allPoint;

        /// <summary>
        /// Refills both lists in pool order from each item's endPercent and empties the point bar.
        /// CheckPoint calls it again once every item has been struck.
        /// </summary>
        private void ResetAllItems(int themeID)
        {
            List<IGachaItem> gachaItemsByPoolID = gachaItemDic.GetGachaItemsByPoolID(themeID);
            allPoint = new List<int>();
            allItemID = new List<int>();
            IGachaItem item = null;
            for (int i = 0; i < gachaItemsByPoolID.Count; i++)
            {
                item = gachaItemsByPoolID[i];
                allPoint.Add(item.endPercent);
                allItemID.Add(item.item_id);
            }
            totalPoint = 0;
        }

        private void OnGacha()
        {
            int themeID = view.themeID; //主题ID
            int gachaTimes = view.gachaTimes; //抽奖次数
            int newItemPoint = view.newItemPoint;
            int oldItemPoint = view.oldItemPoint;

            // Seeding zero for each pool ID keeps items that are never drawn in the output and
            // keeps the increments off missing keys.
            item_num_map.Clear();
            List<int> itemIdList = gachaItemDic.GetGachaItemIDsByPoolID(themeID);
            for (int i = 0; i < itemIdList.Count; i++)
                item_num_map[itemIdList[i]] = 0;

            // Must come before the loop, because GachaItem and CheckPoint read the lists it
            // builds.
            ResetAllItems(themeID);

            for (int i = 0; i < gachaTimes; i++)
            {
                GachaItem();
                CheckPoint();
            }

            List<KeyValuePair<int, int>> itemCounts = new List<KeyValuePair<int, int>>(item_num_map);
            // Sorts by count, highest first. List.Sort is unstable, so items with equal counts
            // come out in no fixed order.
            itemCounts.Sort(delegate (KeyValuePair<int, int> s1, KeyValuePair<int, int> s2)
            {
                return s2.Value.CompareTo(s1.Value);
            });

            string content = "";
            foreach (KeyValuePair<int, int> each in itemCounts)
            {
                content += each.Key.ToString();
                content += "\t";
                content += each.Value.ToString();
                content += "\n";
            }

            Write(content);
        }

        private void GachaItem()
        {
            int item_ID = 0;
            IGachaItem item = null;
            item = gachaItemDic.GetGachItemByPercent(view.themeID, gachaItemDic.GetRandomPercent());            
            item_ID = item.item_id;

            // An ID already struck from allItemID adds oldItemPoint. One still listed adds
            // newItemPoint and is struck, so CheckPoint can no longer pick it.
            if (!allItemID.Contains(item_ID))
            {
                totalPoint += view.oldItemPoint;
            }
            else
            {                
                totalPoint += view.newItemPoint;
                RemoveItem(item);
            }

            item_num_map[item_ID]++;
        }

        private void RemoveItem(IGachaItem item)
        {
            int item_ID = item.item_id;
            int index = allItemID.IndexOf(item_ID);
            int remove_percent = item.percent;
            int i = index;
            try
            {
                // Takes the item's percent off its own total and every later one, so the remaining
                // totals stay contiguous. For example, totals 10, 30, 60 with the middle item
                // worth 20 become 10, 10, 40, and removing index 1 leaves 10, 40.
                while (i < allPoint.Count)
                {
                    allPoint[i] -= remove_percent;
                    i++;
                }
                allPoint.RemoveAt(index);
                allItemID.RemoveAt(index);
            }
            catch (Exception)
            {
                UnityEngine.Debug.Log(allPoint.ToString());
            }
        }

        private void CheckPoint()
        {
            if (totalPoint >= TOTAL_POINT)
            {
                try
                {
                    int total_count = allPoint.Count;
                    // When every item has been struck, the lists are refilled and an ordinary
                    // counted draw replaces the pick. totalPoint then holds only what that draw
                    // adds.
                    if (total_count == 0)
                    {
                        ResetAllItems(view.themeID);
                        GachaItem();
                        return;
                    }
                    int point_max = allPoint[total_count - 1];
                    // Unity's integer Range excludes the maximum, so one is added. With totals 10, 40 the value
                    // lies in 1..40, and 25 stops the scan at index 1, the item covering 11..40.
                    int point_random = UnityEngine.Random.Range(1, point_max + 1);

                    int index = 0;
                    for (; index < allPoint.Count; index++)
                    {
                        if(allPoint[index] >= point_random)
                        {
                            break;
                        }
                    }
                    int remove_index = index;
                    int item_ID = allItemID[remove_index];
                    IGachaItem item = gachaItemDic.GetGachaItemByID(view.themeID, item_ID);
                    int remove_point = item.percent;
                    item_num_map[item.item_id]++;
                    // Applies the same shift as RemoveItem, starting from the picked index.
                    for (; index < allPoint.Count; index++)
                    {
                        allPoint[index] -= remove_point;
                    }
                    allPoint.RemoveAt(remove_index);
                    allItemID.RemoveAt(remove_index);
                    totalPoint = 0;
                }
                catch (Exception)
                {
                    int total_count = allPoint.Count;
                    int point_max = allPoint[total_count - 1];
                    int point_random = UnityEngine.Random.Range(1, point_max);

                    for (int index = 0; index < allPoint.Count; index++)
                    {
                        if (allPoint[index] >= point_random)
                        {
                            break;
                        }
                    }
                    return;
                }
            }
        }

        private void Write(string content)
        {
            // Deleting first means a shorter result leaves no old trailing bytes. The relative
            // name resolves against the process's working directory.
            if (File.Exists(fileName))
                File.Delete(fileName);
            using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate))
            {
                lock (fs)
                {
                    if (!fs.CanWrite)
                    {
                        throw new SecurityException("文件fileName=" + fileName + "是只读文件不能写入!");
                    }
                    // Encoding.Default varies by platform, so the bytes written can differ between
                    // machines.
                    byte[] messageBytes = System.Text.Encoding.Default.GetBytes(content);
                    fs.Write(messageBytes, 0, messageBytes.Length);
                }
            }
        }
    }
}
