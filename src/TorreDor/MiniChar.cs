/*
 * Reads one mini character from a JSON node, including its level list. The configuration's
 * one-based level numbers become zero-based indices, which MiniCharDic.GetMiniCharByLevel
 * searches.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MiniChar : IMiniChar, IUpdateable
    {
        private List<int> _mini_levels = new List<int>();

        public int id { get; set; }

        public string minichar_name { get; set; }

        public string detail { get; set; }

        public string story_key { get; set; }

        public string story_desc { get; set; }

        public string level_limit { get; set; }

        public string icon { get; set; }

        public int skill_type { get; set; }

        public int skill_id { get; set; }

        public List<int> mini_levels
        {
            get
            {
                return _mini_levels;
            }
        }

        public int unlock_stars { get; set; }

        // minichar 解锁等级
        public int unlock_level { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");

            minichar_name = data.GetString("minichar_name");

            detail = data.GetString("detail");

            story_key = data.GetString("story");

            level_limit = data.GetString("level_limit");

            icon = data.GetString("icon_name");

            skill_id = data.GetInt("skill_id");

            skill_type = data.GetInt("skill_type");

            InitMiniLevels(data.GetString("levels"));
            unlock_stars = data.GetInt("stars");
            unlock_level = data.GetInt("unlock_level");
        }

        /// <summary>
        /// Appends to mini_levels without clearing it. MiniCharDic creates a new MiniChar for every
        /// entry, so each instance is loaded once there.
        /// </summary>
        private void InitMiniLevels(string levels) {
            // The input is pipe-separated, so "3|7" adds 2 and 6. int.Parse throws FormatException
            // on any part that is not a whole number, which aborts Update before unlock_stars and
            // unlock_level are set.
            var arr = levels.Split('|');
            foreach (var item in arr)
            {
                int level = int.Parse(item);
                mini_levels.Add(level - 1);//配置以1开始
            }
        }
    }
}
