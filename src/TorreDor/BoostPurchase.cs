/*
 * Plain settable holder that pairs two integer coordinates, x and y, with a skill and a boost
 * type.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class BoostPurchase : IBoostPurchase
    {
        public int x { get; set; }
        public int y { get; set; }
        public ISkill skill { get; set; }
        public BoostType type { get; set; }
    }
}
