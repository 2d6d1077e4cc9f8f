/*
 * Parses one event gacha entry, with 0 as the fallback for every field.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;
namespace TorreDor
{
    public class EventGachaItem : IEventGachaItem
    {
        public int id { get; set; }
        public int item_id { get; set; }
        public int theme_id { get; set; }
        public int percent { get; set; }
        public int isMini { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            item_id = data.GetInt("item_id", 0);
            theme_id = data.GetInt("theme_id", 0);
            percent = data.GetInt("percent", 0);
            // The flag is stored as an integer read from the "mini_id" key.
            isMini = data.GetInt("mini_id", 0);
        }
    }
}
