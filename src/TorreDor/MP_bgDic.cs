/*
 * Parses background rows from the JSON "content" array into a dictionary keyed by bg_id and clears
 * it first on each Update. A later duplicate id replaces the earlier row.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MP_bgDic : IMP_bgDic, IUpdateable
    {
        Dictionary<int, IMP_bg> _bgDic = new Dictionary<int, IMP_bg>();

        public Dictionary<int, IMP_bg> bgDic
        {
            get
            {
                return _bgDic;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that was not in the last loaded data.
        /// </summary>
        public IMP_bg GetBgByID(int id)
        {
            return bgDic[id];
        }

        public void Update(JSONNode data)
        {
            bgDic.Clear();
            foreach (JSONNode n in data.GetCollection("content"))
            {
                IMP_bg bg = new MP_bg();
                bg.Update(n);
                bgDic[bg.bg_id] = bg;
            }
        }

    }
}
