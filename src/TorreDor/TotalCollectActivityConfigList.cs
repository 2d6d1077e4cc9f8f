/*
 * Holds total-collect rows parsed from the JSON "content" array. It filters them either by a date
 * window checked against ModelInstance.Instance.pitayaService.nowDate or by control id. Each
 * TotalCollectItemConfig reads its own row and builds start_date and end_date from split date
 * fields. Queries return new lists that hold the stored objects.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;



namespace TorreDor
{
	public class TotalCollectActivityConfigList : ITotalCollectActivityConfigList, IUpdateable
	{
		public List<TotalCollectItemConfig> TotalCollectItemDatas { get; private set; }

		public TotalCollectActivityConfigList()
		{
            TotalCollectItemDatas = new List<TotalCollectItemConfig>();
		}

        /// <summary>
        /// 获得当前可以显示的项目
        /// </summary>
        /// <returns></returns>
        public List<TotalCollectItemConfig> GetAwardeItem()
        {
            // An item counts as active when start_date <= now <= end_date, inclusive at both ends.
            List<TotalCollectItemConfig> payCheckItemConfigs = new List<TotalCollectItemConfig>();
            foreach (var item in TotalCollectItemDatas)
            {
                if (item.start_date <= ModelInstance.Instance.pitayaService.nowDate && item.end_date >= ModelInstance.Instance.pitayaService.nowDate)
                {
                    payCheckItemConfigs.Add(item);
                }
            }
            return payCheckItemConfigs;
        }

        /// <summary>
        /// 获取已经过期的礼包项
        /// </summary>
        /// <returns></returns>
        public List<TotalCollectItemConfig> GetAwardItemOverTime()
        {
            List<TotalCollectItemConfig> payCheckItemConfigs = new List<TotalCollectItemConfig>();
            foreach (var item in TotalCollectItemDatas)
            {
                // Returns items that have started and whose end_date is at or before now; one
                // ending exactly now is also returned by GetAwardeItem.
                if (item.start_date <= ModelInstance.Instance.pitayaService.nowDate && item.end_date <= ModelInstance.Instance.pitayaService.nowDate)
                {
                    payCheckItemConfigs.Add(item);
                }
            }
            return payCheckItemConfigs;
        }

        /// <summary>
        /// Requires an exact controlId match and does no date check. Here 0 is not a wildcard,
        /// unlike in the pay-check lookups.
        /// </summary>
        public List<TotalCollectItemConfig> GetConfigByControlId(int controlId)
        {
            List<TotalCollectItemConfig> configs = new List<TotalCollectItemConfig>();
            foreach (var item in TotalCollectItemDatas)
            {
                if(item.controlId == controlId)
                {
                    configs.Add(item);
                }
            }
            return configs;
        }

        //从服务器初始化event配置文件
        public void Update(JSONNode data)
        {
            // Clears the list before loading, so earlier rows are dropped.
            TotalCollectItemDatas.Clear();
            foreach (JSONNode n in data.GetCollection("content"))
            {
                TotalCollectItemConfig config = new TotalCollectItemConfig();
                config.Update(n);
                TotalCollectItemDatas.Add(config);
            }
        }
    }

    public class TotalCollectItemConfig
    {
        public int id
        {
            get;
            set;
        }
        public int controlId
        {
            get;
            set;
        }
        public int diamond
        {
            get;
            set;
        }
        public int type
        {
            get;
            set;
        }
        public DateTime start_date
        {
            get;
            set;
        }
        public DateTime end_date
        {
            get;
            set;
        }
        public int price
        {
            get;
            set;
        }
        public string mailId
        {
            get;
            set;
        }

        public string tips
        {
            get;
            set;
        }

        public string tipstring
        {
            get;
            set;
        }

        /// <summary>
        /// "controlid" fills controlId and "mail" fills mailId as a single unsplit string;
        /// tipstring is not set here.
        /// </summary>
        public void Update(JSONNode data)
        {
            this.id = data.GetInt("id", 0);
            this.controlId = data.GetInt("controlid", 0);
            this.diamond = data.GetInt("diamond", 0);
            this.type = data.GetInt("type", 0);
            price = data.GetInt("price", 0);
            mailId = data.GetString("mail", null);
            tips = data.GetString("tips", "");
            int year, month, day, hour, min;

            year = data.GetInt("start_year", 0);
            month = data.GetInt("start_month", 0);
            day = data.GetInt("start_days", 0);
            hour = data.GetInt("start_hour", 0);
            min = data.GetInt("start_min", 0);
            // A zero year, month or day, including an absent key, gives the local time at parse.
            // Otherwise seconds are 0, and an invalid part such as day 32 throws
            // ArgumentOutOfRangeException.
            if(year==0||month==0||day==0)
            {
                start_date = DateTime.Now;
            }
            else
            start_date = new DateTime(year, month, day, hour, min, 0);

            year = data.GetInt("end_year", 0);
            month = data.GetInt("end_month", 0);
            day = data.GetInt("end_days", 0);
            hour = data.GetInt("end_hour", 0);
            min = data.GetInt("end_min", 0);
            // The end date follows the same rule, so a row without end fields ends at about its
            // parse time.
            if (year == 0 || month == 0 || day == 0)
            {
                end_date = DateTime.Now;
            }
            else
                end_date = new DateTime(year, month, day, hour, min, 0);

        }

    }
}
