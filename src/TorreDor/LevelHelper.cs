/*
 * Holds a level index and a comma-separated string of users, and counts or splits that string.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using Alsanor.Utils.Math;
using Alsanor.Lambda;
using Alsanor.Foundation.Json;
namespace TorreDor
{
    public class LevelHelper
    {
        public int levelIndex { get; set; }
        public string users { get; set; }

        public LevelHelper()
        {
            users = "";
        }

        public int Count()
        {
            // An empty string counts as zero users; otherwise each comma-separated part counts, so
            // "a,b" gives 2 and "a,,b" gives 3.
            if (users.Length == 0)
                return 0;
            return users.Split(new char[] { ',' }).Length;
        }

        public List<string> UserList()
        {
            List<string> ret = new List<string>();
            // Unlike Count, an empty users string yields a list holding one empty string, because
            // splitting "" returns one element.
            string[] strs = users.Split(new char[] { ',' });
            foreach (string s in strs)
            {
                ret.Add(s);
            }
            return ret;
        }
    }
}
