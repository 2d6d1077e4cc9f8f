/*
 * Contract for one my page avatar record: the avatar, the background it appears on, its weight
 * (the heaviest on a background always shows), its starting chance in percent and its idle
 * animation.
 */
namespace TorreDor
{
    public interface IMP_AvatarWeight : IUpdateable
    {
        int avatar_id { get; set; }
        int bg_id { get; set; }
        int appear_weight { get; set; }
        int init_percent { get; set; }
        int init_animation { get; set; }
    }
}
