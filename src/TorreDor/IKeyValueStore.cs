/*
 * Save store contract: JSON data guarded by a lock object, reading from and writing to disk,
 * network sync and pull with optional boolean callbacks, handling of merged conflict data, and
 * deletion of user data.
 */
using System;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IKeyValueStore : IAsyncService
	{
		JSONNode data { get; }

		JSONNode LoadFromDisk();

		object dataLock { get; }

		void WriteToDisk(JSONNode data);

		void SynchronizeWithNetwork(JSONNode data, Action<bool> callback = null);

        void PullSaveData(Action<bool> callback = null);

        void PostHandleDataConflict(JSONNode mergeData);

        void DeleteUserData();
	}
}
