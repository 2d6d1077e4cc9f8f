/*
 * Concrete key value store for the player's user data: it fills in the base class settings with
 * "userData" as both local file and server bucket, format version 4, and UserDataMergeHandler for
 * write conflicts.
 */
#region Usings


using Facebook.MiniJSON;

using Alsanor.Services.Core.Data;
using Alsanor.Services.KeyValueStore;

using Alsanor.Foundation.Json;

#endregion

namespace TorreDor
{
    public class UserDataService : KeyValueStoreService, IUserDataService
    {
        public const int FORMAT_VERSION = 4;

        protected override string bucketName { get { return "userData"; } }
        protected override string fileName   { get { return "userData"; } }

        /// <summary>
        /// A new handler is created on each access; the merge keeps no instance state across calls.
        /// </summary>
        protected override IMergeHandler mergeHandler { get { return new UserDataMergeHandler(); } }
        protected override int           formatVersion { get { return FORMAT_VERSION; } }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void PostHandleDataConflict(JSONNode mergeData) {}
    }
}
