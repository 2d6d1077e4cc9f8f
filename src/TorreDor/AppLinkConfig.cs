/*
 * One entry of the app link (jumping_config) table, known by its id.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class AppLinkConfig : IUpdateable
    {
        public int id { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
        }
    }
}
