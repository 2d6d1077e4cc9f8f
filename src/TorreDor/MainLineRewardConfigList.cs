/*
 * Stores main-line reward configs keyed by levelid, so one config per level survives and a later
 * row for the same level replaces an earlier one.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MainLineRewardConfigList : IMainLineRewardConfigList,IUpdateable
    {
        Dictionary<int, IMainLineRewardConfig> _dicMainLineRewardConfig = new Dictionary<int, IMainLineRewardConfig>();

        public Dictionary<int, IMainLineRewardConfig> DicMainLineRewardConfig
        {
            get
            {
                return _dicMainLineRewardConfig;
            }

            private set
            {
                _dicMainLineRewardConfig = value;
            }
        }

        /// <summary>
        /// Returns null when no config has this levelid.
        /// </summary>
        public IMainLineRewardConfig GetConfigByLevel(int level)
        {
            IMainLineRewardConfig _config = null;
            DicMainLineRewardConfig.TryGetValue(level, out _config);

            return _config;
        }

        public void Update(JSONNode data)
        {
            DicMainLineRewardConfig.Clear();
            var list = data.GetCollection("content") as JSONArray;
            foreach (var item in list)
            {
                IMainLineRewardConfig _config = new MainLineRewardConfig();
                _config.Update(item);
                // Rows missing level_id get -1 from MainLineRewardConfig and all share that key,
                // so only the last of them is kept.
                DicMainLineRewardConfig[_config.levelid] = _config;
            }
        }
    }
}
