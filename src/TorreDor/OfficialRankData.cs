/*
 * Defines two ranking records: OfficialRankData, one configuration row read from JSON with three
 * NPC ids and four mail reward strings, and OfficialRankItemData, a scored entry that sorts
 * highest score first.
 */
using System;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class OfficialRankData
    {

        /// <summary>
        /// Read from the "activity_id" key; OfficialRankConfig filters rows on this value.
        /// </summary>
        public int actibity_id { get; set; }

        public int Day { get; set; }

        public int Rank_Type { get; set; }

        /// <summary>
        /// 平民
        /// </summary>
        public int score1 { get; set; }
        /// <summary>
        /// 富豪
        /// </summary>
        public int score2 { get; set; }
        /// <summary>
        /// 土豪
        /// </summary>
        public int score3 { get; set; }

        public string reward1 { get; set; }
        public string reward2 { get; set; }
        public string reward3 { get; set; }
        public string reward4 { get; set; }
        public int index { get; set; }
        /// <summary>
        /// The score fields take their values from the npc_id_1 to npc_id_3 keys and the reward
        /// fields from local_mail_1 to local_mail_4, with 0 or null as defaults.
        /// </summary>
        public void Update(int index, JSONNode data)
        {
            this.index = index;
            this.actibity_id = data.GetInt("activity_id", 0);
            this.Day = data.GetInt("day", 0);
            this.Rank_Type = data.GetInt("rank_type", 0);
            this.score1 = data.GetInt("npc_id_1", 0);
            this.score2 = data.GetInt("npc_id_2", 0);
            this.score3 = data.GetInt("npc_id_3", 0);
            this.reward1 = data.GetString("local_mail_1", null);
            this.reward2 = data.GetString("local_mail_2", null);
            this.reward3 = data.GetString("local_mail_3", null);
            this.reward4 = data.GetString("local_mail_4", null);
        }
    }

    public class OfficialRankItemData : IComparable<OfficialRankItemData>
    {
        public int score { get; set; }
        public string official_id { get; set; }
        public int avatar { get; set; }
        public string official_name { get; set; }

        public string banner { get; set; }

        /// <summary>
        /// Orders by score descending: with this at 90 and other at 50 it returns -1, so this sorts
        /// first; equal scores give 0.
        /// </summary>
        public int CompareTo(OfficialRankItemData other)
        {
            if (other.score > score)
                return 1;
            else if (other.score == score)
                return 0;
            return -1;
        }
    }
}
