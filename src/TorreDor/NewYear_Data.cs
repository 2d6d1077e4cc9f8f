/*
 * Holds a static table that maps each listed level number to three avatar ids. The field is public
 * and static, not readonly, so every reader shares the same dictionary and lists.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class NewYear_Data
    {
        public NewYear_Data() { }

        // key: level, value: avatar_id list
        public static Dictionary<int,List<int>> newyear_lv_avatar = new Dictionary<int, List<int>> {
            {3000, new List<int> {2048, 2049, 2050} },
            {1000, new List<int> {2051, 2052, 2053} },
            {4000, new List<int> {2054, 2055, 2056} },
            {5000, new List<int> {2057, 2058, 2059} },
            {2000, new List<int> {2060, 2061, 2062} },
        };
    }
}
