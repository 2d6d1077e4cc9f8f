/*
 * Read-only updateable config: an id, five reward mail item strings numbered 1 to 5, a reward item
 * id, a picture URL string, an unlock level and an off time.
 */
namespace TorreDor
{
    public interface ICallBackActivityConfig : IUpdateable
    {
        int id { get; }
        string rewardMailItemMid_1 { get; }
        string rewardMailItemMid_2 { get; }
        string rewardMailItemMid_3 { get; }
        string rewardMailItemMid_4 { get; }
        string rewardMailItemMid_5 { get; }
        int rewardItem_id { get; }
        string showPicUrl { get; }
        int unLockLevel { get; }
        int offTime { get; }
    }
}
