/*
 * Contract for a service that exposes a settable ServiceState.
 */
namespace TorreDor
{
	public interface IAsyncService
	{
		ServiceState state { get; set; }
	}
}
