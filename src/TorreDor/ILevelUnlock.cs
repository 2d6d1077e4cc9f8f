/*
 * Contract for one level lock of the level_lock table: the level (levelNO) that stays locked until
 * the player unlocks it.
 */
namespace TorreDor
{
    public interface ILevelUnlock : IUpdateable
    {
        int levelNO { get; set; }
    }
}
