/*
 * Updateable dice buff entry: item id, percent, rare_type, a boss-only flag and a flag value.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IDiceBuff : IUpdateable
    {
        int item_id { get; set; }
        int percent { get; set; }
        int rare_type { get; set; }
        bool boss_only { get; set; }

        int flag { get; set; }
    }
}
