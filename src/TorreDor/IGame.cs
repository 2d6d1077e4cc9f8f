/*
 * Game state holding a settable loaded flag.
 */
namespace TorreDor
{
	public interface IGame
	{
		bool loaded { get; set; }
	}
}
