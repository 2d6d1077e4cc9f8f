/*
 * Key-value and async service for server commands. Callers read incomplete commands or one by id,
 * report each result through MarkAsProcessed with a success flag, and Sync with optional save.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ICommandBucketService : IKeyValueStore, IAsyncService
    {
        event Action onCheckNewCommands;

        int uncompletedCommandsCount { get; }

        List<SbsCommandData> GetIncompleteCommands();

        SbsCommandData GetCommandById(string id);

        void MarkAsProcessed(string id, bool success);

        void Sync(bool save = false);

        void GetGMCommand();
    }
}
