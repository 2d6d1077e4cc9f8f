/*
 * Stores reward configs keyed by their number field rather than their id. Rows with the same
 * number overwrite earlier ones.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LoveRewardConfigList : ILoveRewardConfigList,IUpdateable
    {
        Dictionary<int, ILoveRewardConfig> _dicLoveRewardConfig = new Dictionary<int, ILoveRewardConfig>();

        /// <summary>
        /// Exposes the live dictionary that Update fills.
        /// </summary>
        public Dictionary<int, ILoveRewardConfig> DicLoveRewardConfig
        {
            get
            {
                return _dicLoveRewardConfig;
            }

            private set
            {
                _dicLoveRewardConfig = value;
            }
        }
        /// <summary>
        /// Looks up by the number field; returns null when absent.
        /// </summary>
        public ILoveRewardConfig GetConfigByLevel(int num)
        {
            ILoveRewardConfig _config = null;
            DicLoveRewardConfig.TryGetValue(num, out _config);

            return _config;
        }

        public void Update(JSONNode data)
        {
            DicLoveRewardConfig.Clear();
            var contentNodes = data.GetCollection("content") as JSONArray;
            foreach (var configNode in contentNodes)
            {
                ILoveRewardConfig _config = new LoveRewardConfig();
                _config.Update(configNode);
                DicLoveRewardConfig[_config.num] = _config;
            }
        }
    }
}
