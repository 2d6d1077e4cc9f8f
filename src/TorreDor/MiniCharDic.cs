/*
 * Keeps mini characters keyed by id and rebuilt from the "content" collection. It finds them by
 * id, by a list of ids sorted by stars needed, or by a zero-based level index.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MiniCharDic : IMiniCharDic, IUpdateable
    {

        private Dictionary<int, IMiniChar> _miniChars = new Dictionary<int, IMiniChar>();

        public ILocalizationService localizationService { get; set; }

        public IDictionary<int, IMiniChar> miniChars
        {
            get
            {
                return _miniChars;
            }
        }

        public IMiniChar getMiniCharByID(int id)
        {
            IMiniChar character = null;
            // TryGetValue leaves character null for an unknown id, and that null is returned
            // without logging.
            miniChars.TryGetValue(id, out character);
            return character;
        }

        public List<IMiniChar> GetMiniCharsByID(List<int> ids)
        {
            List<IMiniChar> characters = new List<IMiniChar>();
            for(int i=0;i < ids.Count;i++)
            {
                // Unknown ids are dropped; a repeated id yields the character twice.
                IMiniChar character = getMiniCharByID(ids[i]);
                if (character != null)
                {
                    characters.Add(character);
                }
            }
            if(characters.Count > 0)
            {
                // Sorts ascending by unlock_stars, so the character needing the fewest stars comes
                // first; equal stars have no guaranteed order.
                characters.Sort((IMiniChar a, IMiniChar b)=> {
                    return a.unlock_stars.CompareTo(b.unlock_stars);
                });
            }
            return characters;
        }

        public IMiniChar GetMiniCharByLevel(int level)
        {
            foreach (var miniChar in miniChars.Values)
            {
                // level must be zero-based to match the indices built in MiniChar. The first match
                // in enumeration order is returned, or null if there is none.
                if (miniChar.mini_levels.Contains(level))
                {
                    return miniChar;
                }
            }
            return null;
        }

        public void Update(JSONNode data)
        {
            // Clearing first removes characters absent from the new data, and a new MiniChar per
            // entry keeps level lists from piling up.
            miniChars.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                IMiniChar miniChar = new MiniChar();
                miniChar.Update(item);
                miniChars[miniChar.id] = miniChar;
            }

        }
    }

}
