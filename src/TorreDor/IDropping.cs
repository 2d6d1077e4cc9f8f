/*
 * Two settable flags saying whether a drop or a treasure should spawn.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IDropping
    {
		bool shouldSpawn { get ; set; }
		bool shouldSpawnTreasure { get ; set; }
    }
		

}
