/*
 * Contract for the user data store: load and write the saved data on disk and synchronise it with
 * the network, with an optional callback telling whether that worked.
 */
using System;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IUserDataService : IKeyValueStore
    {
        JSONNode LoadFromDisk();
        void WriteToDisk(JSONNode data);
        void SynchronizeWithNetwork(JSONNode data, Action<bool> callback = null);
    }
}
