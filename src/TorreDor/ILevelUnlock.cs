/*
 * Contract for one level lock of the level_lock table: the level (levelNO) that stays locked until
 * the player unlocks it, with what that costs in friend points (costFP) or in coins (costCoin).
 */
namespace TorreDor
{
    public interface ILevelUnlock : IUpdateable
    {
        int levelNO { get; set; }
        int costFP { get; set; }
        int costCoin { get; set; }
    }
}
