/*
 * Declares the callback contracts for nearby-connection discovery and messaging, where listeners
 * get endpoint ids and raw byte payloads, plus an initialization result code.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
	public interface IDiscoveryListener
	{
		void OnEndpointFound(EndpointDetails discoveredEndpoint);

		void OnEndpointLost(string lostEndpointId);
	}

	public interface IMessageListener
	{
		void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

		void OnRemoteEndpointDisconnected(string remoteEndpointId);
	}

	public enum InitializationStatus
	{
		Success = 0,
		VersionUpdateRequired = 1,
		InternalError = 2
	}
}
