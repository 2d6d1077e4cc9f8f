/*
 * Per-request InitItem options; defaults: not from level data, hitpoints -1.
 */
namespace TorreDor
{
	public class InitItemOptionsVO
	{
		public bool initFromLevelData = false;
		public int hitpoints = -1;
	}
}
