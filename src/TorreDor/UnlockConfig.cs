/*
 * Parses unlock entries from JSON and indexes them for lookup. UnlockConfigList.Update rebuilds
 * every index from the content array, building one UnlockConfig per element. It routes each entry
 * by its id range into the level map or the corner or avatar maps, all keyed by level, and also
 * maps every entry's id to its level for GetUnlockLevel.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class UnlockConfig : IUnlockConfig, IUpdateable
    {
        public int id { get; set; }
        public int levelNO { get; set; }
        public string tutorialName { get; set; }
        public string eventName { get; set; }
        public string pic { get; set; }
        public string desc { get; set; }
        public bool executed { get; set; }
        public string title { get; set; }
        public string url { get; set; }

        /// <summary>
        /// Missing keys fall back to 0 or empty strings, except eventName, which becomes null;
        /// executed is cleared on every update.
        /// </summary>
        public void Update(JSONNode data)
        {
            executed = false;
            id = data.GetInt("id", 0);
            levelNO = data.GetInt("level_id", 0);
            tutorialName = data.GetString("tutorial_name", "");
            eventName = data.GetString("event", null);
            pic = data.GetString("pic", "");
            desc = data.GetString("desc", "");
            title = data.GetString("title", "");
            url = data.GetString("url", "");
        }
    }

    public class UnlockConfigList : IUnlockConfigList, IUpdateable
    {
        private Dictionary<int, int> _unlockDic = new Dictionary<int, int>();
        private Dictionary<int, IUnlockConfig> _unlockMap = new Dictionary<int, IUnlockConfig>();
        private IDictionary<int, IUnlockConfig> _unlockCornerDic = new SortedDictionary<int, IUnlockConfig>();
        private IDictionary<int, IUnlockConfig> _unlockAvatarDic = new SortedDictionary<int, IUnlockConfig>();

        public IDictionary<int, IUnlockConfig> unlockCornerDic
        {
            get { return _unlockCornerDic; }
        }

        public IDictionary<int, IUnlockConfig> unlockAvatarDic
        {
            get { return _unlockAvatarDic; }
        }

        /// <summary>
        /// The enum value is used as an entry id, so this returns the level of the entry whose id
        /// equals that value, or 0 when no such entry was loaded.
        /// </summary>
        public int GetUnlockLevel(UnlockEntryType type)
        {
            int id = (int)type;
            if (_unlockDic.ContainsKey(id))
            {
                return _unlockDic[id];
            }
            return 0;
        }

        public IUnlockConfig GetUnlockConfig(int level)
        {
            if (_unlockMap.ContainsKey(level))
            {
                return _unlockMap[level];
            }
            return null;
        }

        /// <summary>
        /// All four indexes are cleared first, so each call replaces earlier data. Ids below 200,
        /// negatives included, go to _unlockMap; 200–299 to the corner map; 300–399 to the avatar
        /// map; 400 or more only to _unlockDic. Example: id 205 at level 30 lands in
        /// unlockCornerDic[30] and sets _unlockDic[205] to 30. Two entries with the same level in
        /// one group overwrite each other, and the later one wins. The sorted maps enumerate by
        /// ascending level.
        /// </summary>
        public void Update(JSONNode data)
        {
            _unlockMap.Clear();
            _unlockCornerDic.Clear();
            _unlockAvatarDic.Clear();
            _unlockDic.Clear();
            foreach (var e in data.GetCollection("content", null))
            {
                IUnlockConfig uc = new UnlockConfig();
                uc.Update(e);
                if (uc.id < 200)
                {
                    _unlockMap[uc.levelNO] = uc;
                }
                else if(uc.id < 300)
                {
                    _unlockCornerDic[uc.levelNO] = uc;
                }
                else if(uc.id < 400)
                {
                     _unlockAvatarDic[uc.levelNO] = uc;
                }
                _unlockDic[uc.id] = uc.levelNO;

            }
        }
    }
}
