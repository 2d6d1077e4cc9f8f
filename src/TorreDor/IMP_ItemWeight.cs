/*
 * Contract for one my page item record: the item, the animation an avatar plays with it, and the
 * two avatars it draws in with the percent each one gains.
 */
namespace TorreDor
{
    public interface IMP_ItemWeight : IUpdateable
    {
        int item_id { get; set; }
        int animation_id { get; set; }
        int avatar_1 { get; set; }
        int avatar_weight_1 { get; set; }
        int avatar_2 { get; set; }
        int avatar_weight_2 { get; set; }
    }
}
