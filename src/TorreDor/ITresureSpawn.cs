/*
 * scale is a string, not a number, and GetBoxIndex needs an ILevelList argument.
 */
namespace TorreDor
{
	public interface ITresureSpawn : IUpdateable
	{
		string scale { get; set; }
		int levelID { get; set; }

		int GetBoxIndex(ILevelList levelList);
	}
}
