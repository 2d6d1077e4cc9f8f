/*
 * Holds one activity record that Update fills from a JSON node and Export turns back into a string
 * dictionary using the same keys. A time field that was never set exports as DateTime.MinValue,
 * formatted "0001/01/01 00:00".
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{

    public class Activity:IActivity,IUpdateable
    {

        public string arg{ get; set;}

        public int type{get;set;}

        public DateTime start_time { get; set;}

        public DateTime over_time { get; set; }

        public string minVer { get; set;}

        public int usable { get; set; }

        public void Update(JSONNode data)
        {
            type = data.GetInt("activity_id");
            var str = data.GetString("start_time");
            // The start and over times are only overwritten when a string is present, so a missing
            // key keeps the earlier value; the other fields are reassigned on every call.
            if(str != null)
            {
                start_time = DateTime.Parse(str);
            }
            str = data.GetString("over_time");
            if(str != null)
            {
                over_time = DateTime.Parse(str);
            }
            minVer = data.GetString("minver");
            usable = data.GetInt("usable");
            arg= data.GetString("data");
        }

        public IDictionary<string,string> Export()
        {
            var dic = new Dictionary<string,string>();
            dic["activity_id"] = type + "";
            // Times are written at minute precision, so seconds are lost on a round trip through
            // Export and Update.
            dic["start_time"] = start_time.ToString("yyyy/MM/dd HH:mm");
            dic["over_time"] = over_time.ToString("yyyy/MM/dd HH:mm");
            dic["minver"] = minVer;
            dic["usable"] = usable + "";
            dic["data"] = arg;
            return dic;
        }
    }
}
