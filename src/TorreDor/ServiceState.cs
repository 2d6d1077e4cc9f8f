/*
 * Tracks a service request as idle, waiting on the server, or holding fresh data; zero is idle.
 */
namespace TorreDor {
	public enum ServiceState {
		Idle = 0,
		WaitingForServer = 1,
		NewDataAvailable = 2,
	}
}
