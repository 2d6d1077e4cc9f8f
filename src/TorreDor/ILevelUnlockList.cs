/*
 * Contract for the level unlock configs, looked up by level.
 */
namespace TorreDor
{
    public interface ILevelUnlockList : IUpdateable
    {
        ILevelUnlock GetLevelUnlockConfig(int level);
    }
}
