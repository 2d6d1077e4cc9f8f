/*
 * Holds one page of a ranking response: total and page counts, the page's FriendData entries in
 * content, and a status code.
 */
using UnityEngine;

namespace TorreDor
{
    public class RankData
    {
        public int totals { get; set; }
        public int pages { get; set; }
        public int pageSize { get; set; }
        public int page { get; set; }

        public FriendData[] content { get; set; }
        public int status { get; set; }
    }
}
