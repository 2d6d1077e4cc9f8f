/*
 * Declares a notice record and a list that holds notices in noticeDic keyed by int, alongside an
 * int skipList. Both interfaces extend IUpdateable. A notice carries display text, picture and
 * jump fields, a start_time and over_time pair, unlock and lock levels, and version_min and
 * version_max strings. The list reads notices with or without a level cap, and UpdateByServerDate
 * takes a JSONNode together with a server DateTime.
 */
using System.Collections.Generic;
using System;

namespace TorreDor
{
    public interface INotice : IUpdateable
    {
        int id { get; set; }
        int order { get; set; }
        int platform { get; set; }
        string type { get; set; }
        DateTime date { get; set; }
        string title { get; set; }
        string subtitle { get; set; }
        string content { get; set; }
        string pic_url { get; set; }
        string pic_name { get; set; }
        string jump_type { get; set; }
        string jump_url { get; set; }
        int lable_new { get; set; }
        System.DateTime start_time { get; set; }
        System.DateTime over_time { get; set; }
        bool pop_up { get; set; } 
        int unlock_level { get; set; }
        int lock_level { get; set; }
        string version_min { get; set; }
        string version_max { get; set; }
        string lang { get; set; }
       
    }

    public interface INoticeList: IUpdateable
    {
        INotice showNotice { get; set; }
        ILocalizationService localizationService { get; set; }
        bool pop_up { get; set; }
        int unlock_level { get; set; }

        Dictionary<int, INotice> noticeDic { get; }

        List<int> skipList { get; }


        List<INotice> GetAvailableNotice();

        /// <summary>
        /// Takes an int level cap, while GetAvailableNotice takes no arguments.
        /// </summary>
        List<INotice> GetNoticeList(int maxLevel);

        void CheckByLevel(int maxLevel);

        void UpdateByServerDate(global::Alsanor.Foundation.Json.JSONNode data, DateTime serverDateTime);
    }
}
