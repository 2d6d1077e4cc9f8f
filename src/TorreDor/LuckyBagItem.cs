/*
 * Fills one lucky bag entry from a JSON record's id, bagid, mailid and weight fields.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LuckyBagItem : ILuckyBagItem,IUpdateable
    {
        public int id { get; set; }
        public int bagID { get; set; }
        public string mailID { get; set; }
        public int weight { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");
            bagID = data.GetInt("bagid");
            mailID = data.GetString("mailid");
            weight = data.GetInt("weight");
        }
    }
}
