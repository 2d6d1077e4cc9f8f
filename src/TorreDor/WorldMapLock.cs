/*
 * Update reads nothing from the data node and Export returns an empty dictionary, so
 * max_lock_level is kept only in memory and starts at 0.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class WorldMapLock
    {
        private string LOCKS = "LOCKS";
        public int max_lock_level = 0;

        public void Update(JSONNode data)
        {
        }

        public IDictionary<string, string> Export()
        {
            var worldMap = new Dictionary<string, string>();
            return worldMap;
        }
    }
}
