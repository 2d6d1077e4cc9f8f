/*
 * Loads the app link entries from the "content" array in file order, keeping an id-keyed lookup;
 * GetItemById answers null for an unknown id.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class AppLinkConfigList : IAppLinkConfigList, IUpdateable
    {
        List<AppLinkConfig> _configs = new List<AppLinkConfig>();

        Dictionary<int, AppLinkConfig> _configDic = new Dictionary<int, AppLinkConfig>();

        public AppLinkConfig GetItemById(int id)
        {
            AppLinkConfig config;
            _configDic.TryGetValue(id, out config);
            return config;
        }

        public List<AppLinkConfig> GetAll()
        {
            return _configs;
        }

        public void Update(JSONNode data)
        {
            _configs.Clear();
            _configDic.Clear();
            foreach (JSONNode node in data.GetCollection("content"))
            {
                var config = new AppLinkConfig();
                config.Update(node);
                _configs.Add(config);
                _configDic[config.id] = config;
            }
        }
    }
}
