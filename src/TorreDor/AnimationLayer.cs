/*
 * Plain data record for one animation layer: its animation name, layer number, item id and fpaps
 * value.
 */
namespace TorreDor
{
    public class AnimationLayer : IAnimationLayer
    {
        public string animationName { get; set; }

        public int layer { get; set; }

        public int item_id { get; set; }

        public int fpaps { get; set; }
    }
}
