/*
 * Reads the gacha cost from GACHA_COST_KEY inside the JSON "content" node, with 0 as the fallback.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class Etc : IEtc
    {
        public int gacha_cost
        {
            get; set;
        }

        const string GACHA_COST_KEY = "GACHA_COST_KEY";
        public void Update(JSONNode data)
        {
          JSONNode gacha_node =  data.GetNode("content");
          gacha_cost = gacha_node.GetInt(GACHA_COST_KEY, 0);
        }
    }
}
