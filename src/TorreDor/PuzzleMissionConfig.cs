/*
 * Reads one puzzle mission definition from a JSON node: text, goal type and parameters, picture
 * numbers, level range, a character restriction and comma-separated id lists. Update maps the JSON
 * keys onto these fields and uses GetParamList to turn list strings into positive integers.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

/// <summary>
/// mission_id:从1000开始编号
/// </summary>

namespace TorreDor
{
    public class PuzzleMissionConfig:IPuzzleMissionConfig, IUpdateable
    {
		public int id{ get; set; }
        public string desc { get; set; }
        public string tips { get; set; }
        public int missionType { get; set; }
		public int picId { get; set; }
        public int totalPic { get; set; }
        public int goalPara1 { get; set; }
        public List<int> goalPara2 { get; set; }

        public int countType { get; set; }
        public int minLevel { get; set; }
        public int maxLevel { get; set; }

        public int avatarOnly { get; set; }

        public List<int> items { get; set; }
        public List<int> mini { get; set; }

        public void Update(JSONNode data)
        {
			desc = data.GetString("desc", "");
			tips = data.GetString("tips", "");
            missionType = data.GetInt("goal_type", 0);
            picId = data.GetInt("pic", 0);
            totalPic = data.GetInt("totao_pics", 100);
            // Adds 1000 to the raw id, so a row with id 5 becomes mission 1005 and a row without
            // an id becomes 1000.
            id = data.GetInt("id", 0) + 1000;//mission不从0开始编号

            goalPara1 = data.GetInt("para_1", 0);
            goalPara2 = GetParamList(data.GetString("para_2", null));
            items = GetParamList(data.GetString("items", null));
            mini = GetParamList(data.GetString("mini", null));
            countType = data.GetInt("type", 0);

            //0表示无限制
            avatarOnly = data.GetInt("char", 0) / CharacterConstants.CHARACTER_NUM_LIMIT;

            minLevel = data.GetInt("start", 0);
            maxLevel = data.GetInt("end", 0);
        }

        /// <summary>
        /// Returns a new list even for null or empty input. Empty pieces are skipped and values of
        /// 0 or less dropped, so "3,,0,7" gives [3, 7]; a piece int.Parse cannot read throws
        /// FormatException.
        /// </summary>
        private List<int> GetParamList(string str)
        {//以‘，’分割
            List<int> items = new List<int>();
            if (string.IsNullOrEmpty(str))
                return items;
            string[] numStr = str.Split(',');
            int theNum = 0;
            for (int i = 0; i < numStr.Length; i++)
            {
                if (string.IsNullOrEmpty(numStr[i]))
                    continue;
                theNum = int.Parse(numStr[i]);
                if (theNum > 0)
                    items.Add(theNum);
            }
            return items;
        }


    }
}
