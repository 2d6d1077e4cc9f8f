/*
 * Holds avatar entries keyed by id, rebuilt from the "content" collection, and answers queries
 * that group avatars into types by integer division of the id by CHARACTER_NUM_LIMIT. An id that
 * is an exact multiple of the limit is the base entry of its type: the level-unlock queries read
 * only those, while GetAvatarMapOfType leaves them out. Owned ids and the mini character id list
 * come from the caller, and unowned entries are offered only when visible.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor {
    public class CharacterInfoList : ICharacterInfoList, IUpdateable
    {
        private Dictionary<int,ICharacterInfo> _characters = new Dictionary<int, ICharacterInfo>();

        public ILocalizationService localizationService { get; set; }

        public Dictionary<int, ICharacterInfo> characters
        {
            get{
                return _characters;
            }
        }

        public ICharacterInfo GetCharacterByID(int id)
        {
            // Unknown ids return null without logging.
            if (characters.ContainsKey(id))
            {
                return characters[id];
            }
            //invalid.
            return null;
        }

        public ICharacterInfo GetCharacterByMiniID(int miniId) {
            // Returns the first entry in dictionary enumeration order whose miniChar matches, or
            // null when none does.
            for (var iter = characters.Values.GetEnumerator(); iter.MoveNext();)
            {

                var one = iter.Current;
                if (one.miniChar == miniId)
                {
                    return one;
                }

            }
            return null;
        }

        public List<int> GetAllAvatarID(List<int> gotIDs, List<int> allMini)
        {
            var ids = new List<int>();
            // Every owned id is kept, in the caller's order, whether or not it exists or is
            // visible. Unowned visible avatars whose miniChar is in allMini are appended after
            // them.
            ids.AddRange(gotIDs);
            foreach (var pair in characters)
            {
                if(pair.Value.visible && allMini.Contains(pair.Value.miniChar) && !gotIDs.Contains(pair.Value.id)) {
                    ids.Add(pair.Value.id);
                }
            }
            return ids;
        }

        public List<KeyValuePair<ICharacterInfo, bool>> GetAvatarMapOfType(IList<int> gotIds, List<int> allMini, int avatarId)
        {
            List<KeyValuePair<ICharacterInfo, bool>> avatarList = new List<KeyValuePair<ICharacterInfo, bool>>();
            // This is a type index, not the rounded id: with a limit of 100, avatarId 1203 gives
            // 12.
            int type = avatarId / CharacterConstants.CHARACTER_NUM_LIMIT;
            // Each owned id found in the table is added as true, whatever its type.
            for (int i = 0; i < gotIds.Count; i++)
            {
                var cur = GetCharacterByID(gotIds[i]);
                if(cur != null){
                    KeyValuePair<ICharacterInfo, bool> avatarPair = new KeyValuePair<ICharacterInfo, bool>(cur, true);
                    avatarList.Add(avatarPair);
                }
            }

            foreach (KeyValuePair<int, ICharacterInfo> item in characters)
            {
                var id = item.Key;
                int subType = id % CharacterConstants.CHARACTER_NUM_LIMIT;
                // An entry qualifies if it has the same type, is not the base entry (subType 0),
                // is not owned and is visible. With a limit of 100 and type 12, id 1205 qualifies
                // while 1200 does not.
                if (id / CharacterConstants.CHARACTER_NUM_LIMIT == type 
                    && subType != 0 && !gotIds.Contains(item.Key) 
                    && item.Value.visible)
                {
                    KeyValuePair<ICharacterInfo, bool> avatarPair;
                    // The flag is true when the avatar's mini character is in allMini, and false
                    // otherwise.
                    if(allMini.Contains(item.Value.miniChar) && !gotIds.Contains(item.Value.id)) {
                        avatarPair = new KeyValuePair<ICharacterInfo, bool>(item.Value, true);
                    } else {
                        avatarPair = new KeyValuePair<ICharacterInfo, bool>(item.Value, false);
                    }
                    
                    avatarList.Add(avatarPair);
                }
            }
            // Orders by sortID ascending. List.Sort is not stable, so entries with equal sortID
            // can come out in any order.
            avatarList.Sort((a, b)=> {
                return a.Key.sortID.CompareTo(b.Key.sortID);
            });
            return avatarList;
        }

        /// <summary>
        /// 根据关卡开启对应形象
        /// </summary>
        /// <returns>The avatar I ds by level.</returns>
        /// <param name="level">Level.</param>
        public List<int> GetOpenAvatarIDByLevel(int level)
        {
            List<int> idList = new List<int>();
            foreach(KeyValuePair<int, ICharacterInfo> item in characters)
            {
                // Only base entries count. Each one whose unlock_level is at or below level
                // contributes its auto_got_avatar_id, so the list can hold duplicates.
                if (item.Key % CharacterConstants.CHARACTER_NUM_LIMIT == 0 && level >= item.Value.unlock_level)
                {
                    idList.Add(item.Value.auto_got_avatar_id);
                }
            }
            return idList;
        }

        public int GetCurrentOpenAvatarIDByLevel(int level)
        {
            int avatarType = 0;
            foreach (KeyValuePair<int, ICharacterInfo> item in characters)
            {
                // Requires an exact level match. If several base entries match, the last one
                // enumerated wins, and 0 means none matched.
                if (item.Key % CharacterConstants.CHARACTER_NUM_LIMIT == 0 && level == item.Value.unlock_level)
                {
                    avatarType = item.Value.auto_got_avatar_id;
                }
            }
            return avatarType;
        }

        public int GetAvatarType(int avatarID)
        {
            // Rounds down to a multiple of CHARACTER_NUM_LIMIT, like CharacterInfo.GetAvatarType.
            return (avatarID / CharacterConstants.CHARACTER_NUM_LIMIT) * CharacterConstants.CHARACTER_NUM_LIMIT;
        }

        public List<int> GetAvatarTypes(List<int> avatarIDs)
        {
            List<int> idList = new List<int>();
            for (int i = 0; i < avatarIDs.Count; i++)
            {
                int avatarType = GetAvatarType(avatarIDs[i]);
                // Keeps each type once, in the order it is first seen.
                if (!idList.Contains(avatarType))
                {
                    idList.Add(avatarType);
                }
            }
            return idList;
        }

        public void Update(JSONNode data)
        {
            // Clearing first removes avatars absent from the new data; a repeated id keeps the
            // last entry.
            characters.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                ICharacterInfo characterInfo = new CharacterInfo();
                characterInfo.Update(item);
                characters[characterInfo.id] = characterInfo;
            }

        }
    }
}
