/*
 * Keeps buffs keyed by id, replaces them wholesale from the "content" collection on each Update,
 * and looks them up without logging.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{

    /// <summary>
    /// Buff list
    /// </summary>
    public class BuffDic : IBuffDic, IUpdateable
    {
        private Dictionary<int, IBuff> _buffs = new Dictionary<int, IBuff>();

        public ILocalizationService localizationService { get; set; }

        public IDictionary<int, IBuff> buffs
        {
            get
            {
                return _buffs;
            }
        }


        public IBuff getBuffById(int id)
        {
            // An unknown id returns null quietly, unlike AvatarItemDic, which logs an error.
            if (buffs.ContainsKey(id))
            {
                return buffs[id];
            }
            return null;
        }


        public void Update(JSONNode data)
        {
            // Clearing first drops buffs absent from the new data; a repeated id keeps the last
            // entry.
            buffs.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                IBuff buff = new Buff();
                buff.Update(item);
                buffs[buff.id] = buff;
            }

        }
    }

}
