/*
 * Parses one activity page schedule entry, keeping the raw date parts alongside the start_date
 * built from them.
 */
using System;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class EventTimeItemConfig
    {
        public int id { get; set; }
        public int page { get; set; }
        public int activityId { get; set; }
        public DateTime start_date { get; set; }
        public int year { get; set; }
        public int month { get; set; }
        public int day { get; set; }
        public int hour { get; set; }
        public int minute { get; set; }
            
        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            page = data.GetInt("event_page", 0);
            activityId = data.GetInt("activity_id", 0);
            year = data.GetInt("start_year", 0);
            month = data.GetInt("start_month", 0);
            day = data.GetInt("start_days", 0);
            hour = data.GetInt("start_hour", 0);
            minute = data.GetInt("start_min", 0);
            // If year, month or day is 0 or missing, start_date becomes the local time at parse,
            // so such a page counts as already started. Out-of-range parts make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            if((year == 0) || (month == 0) || (day == 0))
            {
                start_date = DateTime.Now;
            }
            else
            {
                start_date = new DateTime(year, month, day, hour, minute, 0);
            }
        }
    }
}
