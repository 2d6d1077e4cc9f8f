/*
 * Holds one event shop item. Update fills the catalog fields from JSON and derives the open date
 * from separate year, month, day, hour and minute values. The remaining properties (display name
 * and description, state, times, remaining-times text and the new flag) are left for other code to
 * set.
 */
using System;
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class EventShopItem : IEventShopItem
    {
        public string nameKey
        {
            get; set;
        }

        public string descKkey
        {
            get;
            set;
        }

        public string itemDescritpion
        {
            get; set;
        }

        public int eventID
        {
            get;
            set;
        }

        public int num
        {
            get;
            set;
        }

        public int price
        {
            get;
            set;
        }

        public int currencyType
        {
            get;
            set;
        }

        public string currencyIcon
        {
            get;
            set;
        }

        public int position
        {
            get;
            set;
        }

        public string item_icon
        {
            get;
            set;
        }

        public int buyTimes
        {
            get;
            set;
        }

        public int rewardType
        {
            get;
            set;
        }

        public int id
        {
            get;
            set;
        }

        public int rewardID
        {
            get;
            set;
        }

        public DateTime openDate
        {
            get;
            set;
        }

        public int shopItemState
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public string desc
        {
            get;
            set;
        }

        public int times
        {
            get;
            set;
        }

        public string showLeftTimes
        {
            get;
            set;
        }

        public bool isNew
        {
            get;
            set;
        }

        /// <summary>
        /// Plain enum whose implicit values run from 0 for Preparing to 3 for Close.
        /// </summary>
        public enum Shop_Item_State
        {
            Preparing,
            Open,
            SoldOut,
            Close
        }

        /// <summary>
        /// Text fields fall back to "", except itemDescritpion, which falls back to
        /// "item_desc_test". Integer fields fall back to 0.
        /// </summary>
        public void Update(JSONNode data)
        {
            nameKey = data.GetString("name", "");
            descKkey = data.GetString("desc_key", "");
            itemDescritpion = data.GetString("item_desc", "item_desc_test");

            eventID = data.GetInt("event_id", 0);
            num = data.GetInt("num", 0);
            price = data.GetInt("price", 0);
            currencyType = data.GetInt("currency_type", 0);
            currencyIcon = data.GetString("currency_icon", "");
            // The display position comes from the "order_id" key.
            position = data.GetInt("order_id", 0);
            item_icon = data.GetString("item_icon", "");
            // The purchase count is read from "repeat_buy".
            buyTimes = data.GetInt("repeat_buy", 0);
            rewardType = data.GetInt("reward_type", 0);
            id = data.GetInt("id", 0);
            rewardID = data.GetInt("reward_id", 0);

            int year = data.GetInt("year", 0);
            int month = data.GetInt("month", 0);
            int day = data.GetInt("day", 0);
            int hour = data.GetInt("hour", 0);
            int minute = data.GetInt("minute", 0);

            // If any one of year, month or day is 0 or missing, the open date becomes the local
            // time at parse. For example, month 0 alone triggers this fallback. Otherwise hour and
            // minute default to 0, and out-of-range values such as month 13 make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            if ((year == 0) || (month == 0) || (day == 0))
            {
                openDate = DateTime.Now;
            }
            else
            {
                openDate = new DateTime(year, month, day, hour, minute, 0);
            }
        }
    }
}
