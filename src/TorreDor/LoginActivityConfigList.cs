/*
 * Loads login event configs into a list and an id-keyed dictionary. The dictionary is seeded with
 * a default config under id 0, which also answers lookups for unknown ids.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LoginActivityConfigList : ILoginActivityConfigList,IUpdateable
    {
        List<ILoginConfig> _LoginConfigs = new List<ILoginConfig>();

        Dictionary<int, ILoginConfig> _LoginDic = new Dictionary<int, ILoginConfig>();

        public IList<ILoginConfig> LoginActivityConfigs
        {
            get { return _LoginConfigs;}
        }

        public ILoginConfig GetLoginActivity(int id)
        {
            if(_LoginDic.ContainsKey(id))
                return _LoginDic[id];
            // Before the first Update the dictionary is empty, so this lookup throws
            // KeyNotFoundException.
            return  _LoginDic[0];
        }

        public void Update(JSONNode data)
        {
            _LoginConfigs.Clear();
            _LoginDic.Clear();
            // Seeded before parsing, so a record with id 0 in the content replaces this default.
            _LoginDic[0] = new LoginConfig();
            var levelsList = data.GetCollection("content") as JSONArray;
            foreach (var key in levelsList)
            {
                var config = new LoginConfig();
                config.Update(key);
               _LoginConfigs.Add(config);
                _LoginDic[config.id] = config;
            }
        }

    }
}
