/*
 * Holds one prize-pool entry read from JSON: its item and theme ids, weight, first-draw flag and
 * theme order.
 */
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;
using System;
using Random = UnityEngine.Random;

namespace TorreDor
{
    public class GachaItem : IGachaItem, IUpdateable
    {
        public int item_id
        {
            get;
            set;
        }

        public int theme_id
        {
            get;
            set;
        }

        public int percent
        {
            get;
            set;
        }

        /// <summary>
        /// Not read from JSON; GachaItemDic sets it to the running total of weights when it builds
        /// the theme's list.
        /// </summary>
        public int endPercent
        {
            get;
            set;
        }

        public bool isFirst
        {
            get;
            set;
        }

        public int theme_order
        {
            get;
            set;
        }

        public void Update(JSONNode data)
        {
            this.item_id = data.GetInt("item_id");
            this.theme_id = data.GetInt("theme_id");
            this.percent = data.GetInt("percent");
            // is_first is stored as an int, and only the value 1 counts as true.
            this.isFirst = data.GetInt("is_first") == 1;
            this.theme_order = data.GetInt("theme_order");
        }
    }
}
