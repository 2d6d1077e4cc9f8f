/*
 * Resolves which World a level index belongs to, and is updateable through IUpdateable.
 */
namespace TorreDor
{
    public interface IWorlds : IUpdateable
    {
        World GetWorldFor (int levelIndex);
    }
}
