/*
 * Reads one day of the login_activity_config table.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LoginConfig : ILoginConfig, IUpdateable
    {
        public int id { get; set; }
        public int reward_id { get; set; }

        /// <summary>
        /// Overwrites both fields from one JSON row, passing 0 as the fallback value for id and for
        /// reward_id.
        /// </summary>
        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            reward_id = data.GetInt("reward_id", 0);
        }
    }
}
