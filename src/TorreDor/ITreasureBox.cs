/*
 * Holds five settable int fields that are also refreshed through Update.
 */
namespace TorreDor
{
	public interface ITreasureBox : IUpdateable
	{
		int id { get; set; }
		int boxId { get; set; }
		int weight { get; set; }
		int repeat_gain { get; set; }
		int rewardId { get; set; }
	}
}
