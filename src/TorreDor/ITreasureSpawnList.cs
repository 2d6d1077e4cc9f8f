/*
 * Maps a level id to a box index and needs an ILevelList to consult.
 */
namespace TorreDor
{
	public interface ITreasureSpawnList : IUpdateable
	{
		int GetBoxIndex(int levelId, ILevelList levelList);
	}
}
