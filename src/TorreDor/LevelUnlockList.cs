/*
 * Loads level unlock rules from the "content" array in file order and finds the rule for a given
 * level number by a linear scan.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LevelUnlockList : ILevelUnlockList,IUpdateable
    {
        List<ILevelUnlock> _levelUnlocks = new List<ILevelUnlock>();

        /// <summary>
        /// Returns the live list, so callers can change it directly.
        /// </summary>
        public IList<ILevelUnlock> levelUnlocks
        {
            get { return _levelUnlocks; }
        }

        public void Update( JSONNode data)
        {
            levelUnlocks.Clear();
            var levelsList = data.GetCollection("content") as JSONArray;
            foreach (var key in levelsList)
            {
                var levelConfig = new LevelUnlock();
                levelConfig.Update(key);
                levelUnlocks.Add(levelConfig);
            }
        }

        /// <summary>
        /// Returns the first rule whose levelNO matches, or null when none does or nothing was
        /// loaded.
        /// </summary>
        public ILevelUnlock GetLevelUnlockConfig(int level)
        {
            ILevelUnlock config = null;
            for (int i = 0; i < levelUnlocks.Count; i++)
            {
                config = levelUnlocks[i];
                if (config.levelNO == level)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
