/*
 * Holds two spawn flags, both set to false after injection and whenever Reset is called.
 */
using strange.extensions.injector.api;

namespace TorreDor
{
	public class Dropping : IDropping
	{
		public bool shouldSpawn { get; set; }
		public bool shouldSpawnTreasure { get; set; }

		[PostConstruct]
		public void Reset() {
			shouldSpawn = false;
			shouldSpawnTreasure = false;
		}
	}
}
