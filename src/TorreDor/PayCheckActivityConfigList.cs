/*
 * Holds pay-check item rows parsed from the JSON "content" array. Its queries filter them by
 * activity, type, control id and a date window checked against
 * ModelInstance.Instance.pitayaService.nowDate. Each PayCheckItemConfig reads its own row, turning
 * split date fields into start_date and end_date and its reward string into mailIds. Every query
 * builds a new list, but the items inside are the stored objects.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;



namespace TorreDor
{
	public class PayCheckActivityConfigList : IPayCheckActivityConfigList, IUpdateable
	{
		/// <summary>
		/// Each Update replaces the contents in full. Items keep input order, and every query
		/// preserves it.
		/// </summary>
		public List<PayCheckItemConfig> PayCheckItemDatas { get; private set; }

		public PayCheckActivityConfigList()
		{
			PayCheckItemDatas = new List<PayCheckItemConfig>();
		}

        /// <summary>
        /// 获得当前可以显示的项目
        /// </summary>
        /// <returns></returns>
        public List<PayCheckItemConfig> GetAwardeItem()
        {
            // An item counts as active when start_date <= now <= end_date, inclusive at both ends.
            List<PayCheckItemConfig> payCheckItemConfigs = new List<PayCheckItemConfig>();
            foreach (var item in PayCheckItemDatas)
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
        public List<PayCheckItemConfig> GetAwardItemOverTime()
        {
            List<PayCheckItemConfig> payCheckItemConfigs = new List<PayCheckItemConfig>();
            foreach (var item in PayCheckItemDatas)
            {
                // Matches items that have started and whose end_date is at or before now, so an
                // item ending exactly now appears here and also in GetAwardeItem.
                if (item.start_date <= ModelInstance.Instance.pitayaService.nowDate && item.end_date <= ModelInstance.Instance.pitayaService.nowDate)
                {
                    payCheckItemConfigs.Add(item);
                }
            }
            return payCheckItemConfigs;
        }

        /// <summary>
        /// 根据活动id和控制id获得对应的item信息
        /// </summary>
        /// <param name="activityId">活动id</param>
        /// <param name="controlId">控制id,传0代表无控制id</param>
        /// <returns></returns>
        public List<PayCheckItemConfig> GetItemDataByActivityId(int activityId, int controlId)
        {
            // A controlId of 0 acts as a wildcard; otherwise the item's controlId must equal it.
            // Example: under activity 9, with active items whose controlIds are 0 and 4, asking
            // for (9, 4) returns only the second item, while (9, 0) returns both.
            List<PayCheckItemConfig> payCheckItemConfigs = new List<PayCheckItemConfig>();
            for (int i = 0; i < PayCheckItemDatas.Count; i++)
            {
                if (PayCheckItemDatas[i].activity_id == activityId)
                {
                    if (PayCheckItemDatas[i].controlId == controlId || controlId == 0)
                    {
                        if (PayCheckItemDatas[i].start_date <= ModelInstance.Instance.pitayaService.nowDate && PayCheckItemDatas[i].end_date >= ModelInstance.Instance.pitayaService.nowDate)
                        {
                            payCheckItemConfigs.Add(PayCheckItemDatas[i]);
                        }
                    }
                }
            }
            return payCheckItemConfigs;
        }

        /// <summary>
        /// 根据项目类型.活动控制id，获取上架的礼包项
        /// </summary>
        /// <param name="type">1直供2直接的碎片3消耗</param>
        /// <param name="controlId">控制id</param>
        /// <returns></returns>
        public List<PayCheckItemConfig> GetItemDataByType(int type, int controlId = 0)
        {
            // Applies the same filters as GetItemDataByActivityId but keys on type. controlId
            // defaults to 0, the wildcard.
            List<PayCheckItemConfig> payCheckItemConfigs = new List<PayCheckItemConfig>();
            for (int i = 0; i < PayCheckItemDatas.Count; i++)
            {

                if (PayCheckItemDatas[i].type == type)
                {
                    if (controlId == PayCheckItemDatas[i].controlId || controlId == 0)
                    {
                        if (PayCheckItemDatas[i].start_date <= ModelInstance.Instance.pitayaService.nowDate && PayCheckItemDatas[i].end_date >= ModelInstance.Instance.pitayaService.nowDate)
                        {
                            payCheckItemConfigs.Add(PayCheckItemDatas[i]);
                        }
                    }
                }
            }
            return payCheckItemConfigs;
        }

        public Dictionary<int,List<PayCheckItemConfig>> GetItemDataCostType()
        {
            // Groups the active type-3 items of every controlId by activity_id, each group in
            // input order. Activities with no active type-3 item get no key.
            Dictionary<int, List<PayCheckItemConfig>> strs = new Dictionary<int, List<PayCheckItemConfig>>();
            var list = GetItemDataByType(3);
            foreach(var item in list)
            {
                if(!strs.ContainsKey(item.activity_id))
                {
                    strs.Add(item.activity_id, new List<PayCheckItemConfig>());
                }
                strs[item.activity_id].Add(item);
            }
        
            return strs;
        }

        //从服务器初始化event配置文件
        public void Update(JSONNode data)
        {
            // Clears the list before loading, so items from earlier data are not kept.
            PayCheckItemDatas.Clear();
            foreach (JSONNode n in data.GetCollection("content"))
            {
                PayCheckItemConfig config = new PayCheckItemConfig();
                config.Update(n);
                PayCheckItemDatas.Add(config);
            }
        }
    }

    /// <summary>
    /// One pay-check row. Update overwrites its properties but appends to mailIds.
    /// </summary>
    public class PayCheckItemConfig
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
        public int activity_id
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
        //奖励内容
        public string mailString
        {
            get;
            set;
        }
        public int repeat_buy
        {
            get;
            set;
        }
        /// <summary>
        /// Update fills this from the comma-separated reward string.
        /// </summary>
        public List<string> mailIds = new List<string>();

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
        /// JSON "controlid" fills controlId and "reward" fills mailString; tipstring is not set
        /// here.
        /// </summary>
        public void Update(JSONNode data)
        {
            this.id = data.GetInt("id", 0);
            this.controlId = data.GetInt("controlid", 0);
            this.type = data.GetInt("type", 0);
            this.activity_id = data.GetInt("activity_id", 0);
            price = data.GetInt("price", 0);
            mailString = data.GetString("reward", null);
            // Splits on commas without trimming, so "11,12" adds "11" and "12".
            string[] ids = mailString.Split(new char[] { ',' });
            foreach (string id in ids)
            {
                mailIds.Add(id);
            }
            repeat_buy = data.GetInt("repeat_buy", 0);
            tips = data.GetString("tips","");

            int year, month, day, hour, min;

            year = data.GetInt("start_year", 0);
            month = data.GetInt("start_month", 0);
            day = data.GetInt("start_days", 0);
            hour = data.GetInt("start_hour", 0);
            min = data.GetInt("start_min", 0);
            // A zero year, month or day, including an absent key, sets the date to the local time
            // at parse. Otherwise seconds are 0, and an out-of-range part such as month 13 makes
            // the DateTime constructor throw ArgumentOutOfRangeException.
            if (year == 0 || month == 0 || day == 0)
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
