/*
 * Loads super-revive entries from the "content" JSON collection and picks one at random, weighted
 * by each entry's percent. Every picker sums the weights of the eligible entries, draws a number
 * below that sum, and walks the list again until the running sum passes the draw. The variants
 * differ only in which entries are eligible. GetRandomBuffId goes one step further and picks one
 * buff id of the chosen entry uniformly. The list must hold at least one entry, since each picker
 * starts from the first.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using System;
using System.Linq;

namespace TorreDor
{
    public class SuperReviveConfigList : ISuperReviveConfigList, IUpdateable
    {
        #region ISuperReviveConfigList implementation
        public List<SuperReviveItemConfig> SuperReviveItemDatas { get; private set; }
        #endregion

        public SuperReviveConfigList()
        {
            SuperReviveItemDatas = new List<SuperReviveItemConfig>();
        }

        public SuperReviveItemConfig GetRandomItem()
        {
            // The first entry is returned when the walk finds no match, for example when every
            // percent is zero.
            SuperReviveItemConfig ret = SuperReviveItemDatas[0];

            int begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                begin += item.percent ;
            }

            // The integer Random.Range excludes the sum, so with percents 50, 30 and 20 the draw
            // is 0 to 99. A draw of 65 passes 50, stops at 80 and picks the second entry.
            int randomNum = UnityEngine.Random.Range(0, begin);
            begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                begin += item.percent ;
                if (randomNum < begin)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        public SuperReviveItemConfig GetRandomItemExceptCharge()
        {
            SuperReviveItemConfig ret = SuperReviveItemDatas[0];

            int begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                // Entries with this animation add no weight and are skipped by the walk; if every
                // entry is excluded, the sum is zero and the first entry is returned.
                if (!item.animation.Equals("roulette_stop3"))
                {
                    begin += item.percent;
                }
            }

            int randomNum = UnityEngine.Random.Range(0, begin);
            begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                if (!item.animation.Equals("roulette_stop3"))
                {
                    begin += item.percent;
                    if (randomNum < begin)
                    {
                        ret = item;
                        break;
                    }
                }
            }
            return ret;
        }

        public SuperReviveItemConfig GetRandomItemExcept(List<string> except)
        {
            SuperReviveItemConfig ret = SuperReviveItemDatas[0];

            int begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                // Same weighted walk, with every animation name listed in except left out of both
                // the sum and the walk.
                if (!except.Contains(item.animation))
                {
                    begin += item.percent;
                }
            }

            int randomNum = UnityEngine.Random.Range(0, begin);
            begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                if (!except.Contains(item.animation))
                {
                    begin += item.percent;
                    if (randomNum < begin)
                    {
                        ret = item;
                        break;
                    }
                }
            }
            return ret;
        }

        public int GetRandomBuffId()
        {
            // This is evaluated before the draw, so the first entry must have at least one buff id
            // even when another entry is picked.
            int ret = SuperReviveItemDatas[0].buffIds[0];

            int begin = 0;
            foreach (var item in SuperReviveItemDatas)
            {
                begin += item.percent;
            }

            int randomNum = UnityEngine.Random.Range(0, begin);
            SuperReviveItemConfig itemConfig = SuperReviveItemDatas[0];
            begin = 0;

            foreach (var item in SuperReviveItemDatas)
            {
                begin += item.percent;
                if (randomNum < begin)
                {
                    itemConfig = item;
                    break;
                }
            }

            // A single buff id is returned directly; otherwise each id of the picked entry is
            // equally likely, and Range(0, Count) keeps the index in bounds.
            if (itemConfig.buffIds.Count == 1)
            {
                ret = itemConfig.buffIds[0];
            }
            else
            {
                ret = itemConfig.buffIds[UnityEngine.Random.Range(0, itemConfig.buffIds.Count)];
            }

            return ret;
        }

        #region IUpdateable implementation
        public void Update(JSONNode data)
        {
            // Entries are replaced on each update and kept in JSON order, which sets the order of
            // the weighted walk.
            this.SuperReviveItemDatas.Clear();

            var items = data.GetCollection("content");
            foreach (JSONNode node in items)
            {
                SuperReviveItemConfig item = new SuperReviveItemConfig();
                item.Update(node);
                this.SuperReviveItemDatas.Add(item);
            }
        }
        #endregion
    }

    public class SuperReviveItemConfig
    {
        public int id { get; set; }
        public int percent { get; set; }
        public string buffString { get; set; }
        public string animation { get; set; }
        public List<int> buffIds { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            percent = data.GetInt("percent", 0);
            buffString = data.GetString("buff_id", null);
            animation = data.GetString("animation", null);
            buffIds = new List<int>();

            // buff_id must be present and hold comma-separated integers: "3,7" gives [3, 7], and
            // any non-numeric part makes int.Parse throw.
            string[] split = buffString.Split(new char[] { ',' });
            foreach (string s in split)
            {
                buffIds.Add(int.Parse(s));
            }

        }

        /// <summary>
        /// Same uniform choice as the list's GetRandomBuffId, for an entry already picked.
        /// </summary>
        public int GetRandomBuffId()
        {
            int ret;
            if (buffIds.Count == 1)
            {
                ret = buffIds[0];
            }
            else
            {
                ret = buffIds[UnityEngine.Random.Range(0, buffIds.Count)];
            }
            return ret;
        }
    }
}
