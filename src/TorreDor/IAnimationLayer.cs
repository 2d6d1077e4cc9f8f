/*
 * Data contract for one animation layer: an animation name, a layer number, an item id and an
 * fpaps value, all settable.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IAnimationLayer
    {
        string animationName { get; set; }
        int layer { get; set; }

        int item_id { get; set; }
        int fpaps { get; set; }
    }
}
