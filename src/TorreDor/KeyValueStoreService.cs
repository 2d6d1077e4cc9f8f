/*
 * A base Unity component that keeps one JSON document in signed local storage and synchronises it
 * with a server key value bucket. Subclasses supply the file name, bucket name, format version and
 * merge handler by overriding the virtual properties, whose base values are placeholders (null,
 * -1). Awake caches the core service and Start builds the storage objects, so disk and network
 * calls assume both have run. Network calls only go out while the core service is authenticated;
 * otherwise the callback reports true at once. Server replies are queued onto the main thread,
 * where they update state and possibly data, and write conflicts are settled by HandleDataConflict
 * through the merge handler.
 */
#region Usings

using System;
using Promises;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.KeyValueStore;
using Services = Alsanor.Services;
using static Alsanor.ThreadSafe.Unity3D;

#endregion

namespace TorreDor
{
    public class KeyValueStoreService : MonoBehaviour, IKeyValueStore, IAsyncService
    {
        /// <summary>
        /// Taken from the same GameObject in Awake; its auth state decides whether
        /// SynchronizeWithNetwork and PullSaveData contact the server at all.
        /// </summary>
        private SbsCoreService _sbsCoreService;

        private SbsSignedStorage       _signedStorage;
        private SbsKeyValueStore _keyValueStore;
        /// <summary>
        /// Handed out through dataLock for callers that coordinate access to data.
        /// </summary>
        private object           _dataLock = new object();

        /// <summary>
        /// Moves to WaitingForServer while a request is out, back to Idle when it ends, and to
        /// NewDataAvailable when a pull or a merge has replaced data.
        /// </summary>
        public ServiceState state { get; set; }

        /// <summary>
        /// Assigned only by a pull that returned data or by a conflict merge; LoadFromDisk and
        /// WriteToDisk do not touch it.
        /// </summary>
        public JSONNode data { get; private set; }
        public object dataLock { get { return _dataLock; } }

        private void Awake()
        {
            _sbsCoreService = GetComponent<SbsCoreService>();
        }

        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Runs from Start, so _keyValueStore and _signedStorage stay null until then; overriding
        /// classes must call base to have them created.
        /// </summary>
        protected virtual void Initialize()
        {
            _keyValueStore = Services.SBS.KeyValueStore;

            SbsBasePathStorage basePathStorage =
                new SbsBasePathStorage(Paths.ApplicationDataPath, new SbsFileStorage());

            // Files saved through this wrapper are signed with the given secret string on top of
            // the path-based file storage.
            _signedStorage = new SbsSignedStorage(basePathStorage, "SIGNED_STORAGE_SECRET");
        }

        /// <summary>
        /// Returns null when the signed storage has nothing under fileName; the "loaded" log line
        /// is written either way.
        /// </summary>
        public JSONNode LoadFromDisk()
        {
            JSONNode loadedData = null;
            var      richData   = _signedStorage.Load(fileName);

            if (richData != null)
            {
                loadedData = JSON.Deserialize(richData.Data);
            }

            Log.Info("KVSTORE : DATA LOADED FROM DISK " + fileName);
            return loadedData;
        }

        public void WriteToDisk(JSONNode data)
        {
            _signedStorage.Save(fileName, JSON.Serialize(data), formatVersion);
            Log.Info("KVSTORE : DATA SAVED TO DISK " + fileName);
        }

        /// <summary>
        /// Writes the document to the bucket and reports through callback: true on success or when
        /// not authenticated (nothing is sent), false on a failed request.
        /// </summary>
        public void SynchronizeWithNetwork(JSONNode data, Action<bool> callback = null)
        {
            if (_sbsCoreService.state == AuthState.Authenticated)
            {
                Log.Info("KVSTORE : TRY TO SYNCHRONIZED WITH SERVER " + bucketName);

                state = ServiceState.WaitingForServer;

                // HandleDataConflict is given as the conflict resolver, so the text finally stored
                // may be the merged document rather than the one passed in.
                _keyValueStore.WriteJsonToBucketAsync(bucketName, JSON.Serialize(data), formatVersion, HandleDataConflict)
                              .QueueOnMainThread(obj =>
                              {
                                  // Only fall back to Idle if still waiting, so a NewDataAvailable
                                  // set by HandleDataConflict during this write is kept for the
                                  // caller to see.
                                  if (state == ServiceState.WaitingForServer)
                                  {
                                      state = ServiceState.Idle;
                                  }

                                  if (callback != null)
                                  {
                                      callback(true);
                                  }

                                  Log.Info("KVSTORE : SYNCHRONIZED WITH SERVER BUCKET = " + bucketName + ", STATE = " + state);
                              },
                                  error =>
                                  {
                                      state = ServiceState.Idle;
                                      if (callback != null)
                                      {
                                          callback(false);
                                      }

                                      Log.Info("KVSTORE : FAILED TO WRITE DATA");
                                      Log.Info("KVSTORE : WRITE FAILED WITH EXCEPTION " + error.Message);
                                  });
            }
            else
            {
                // Without authentication the call counts as success, and state is left unchanged.
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        /// <summary>
        /// Reads the bucket and, when it holds data, replaces data and sets state to
        /// NewDataAvailable; callback semantics match SynchronizeWithNetwork.
        /// </summary>
        public void PullSaveData(Action<bool> callback = null)
        {
            if (_sbsCoreService.state == AuthState.Authenticated)
            {
                Log.Info("KVSTORE : TRY TO SYNCHRONIZED WITH SERVER " + bucketName);

                state = ServiceState.WaitingForServer;

                _keyValueStore.ReadFromBucketAsync(bucketName, null, 30)
                              .QueueOnMainThread(serverData =>
                              {
                                  if (state == ServiceState.WaitingForServer)
                                  {
                                      state = ServiceState.Idle;
                                  }

                                  // An empty bucket leaves data untouched and state Idle, yet
                                  // still reports true.
                                  if (serverData.Data != null)
                                  {
                                      data  = JSON.Deserialize(serverData.Data.Data);
                                      state = ServiceState.NewDataAvailable;
                                  }

                                  if (callback != null)
                                  {
                                      callback(true);
                                  }

                                  Log.Info("KVSTORE : SYNCHRONIZED WITH SERVER BUCKET = " + bucketName + ", STATE = " + state);
                              },
                                  error =>
                                  {
                                      state = ServiceState.Idle;
                                      if (callback != null)
                                      {
                                          callback(false);
                                      }

                                      Log.Info("KVSTORE : FAILED TO WRITE DATA");
                                      Log.Info("KVSTORE : WRITE FAILED WITH EXCEPTION " + error.Message);
                                  });
            }
            else
            {
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        /// <summary>
        /// Conflict resolver passed to WriteJsonToBucketAsync: the merge handler picks the result,
        /// which becomes both this component's data and the value returned to the store, with state
        /// flagged NewDataAvailable before the subclass hook runs.
        /// </summary>
        private ISbsData HandleDataConflict(ISbsData myData, ISbsData serverData)
        {
            Log.Info("KVSTORE : MERGING BUCKET LOCAL DATA " + myData.Data);
            Log.Info("KVSTORE : MERGING BUCKET SERVER DATA " + serverData.Data);

            ISbsData sbsData = mergeHandler.HandleMerge(myData, serverData);
            data  = JSON.Deserialize(sbsData.Data);
            state = ServiceState.NewDataAvailable;

            Log.Info("KVSTORE : MEAGED BUCKET DATA  " + sbsData.Data);

            PostHandleDataConflict(data);

            return sbsData;
        }

        /// <summary>
        /// Hook run after every merge with the deserialised merged document; the base does nothing.
        /// </summary>
        public virtual void PostHandleDataConflict(JSONNode mergeData) { }

        protected virtual int formatVersion { get { return -1; } }

        /// <summary>
        /// Key used for LoadFromDisk, WriteToDisk and DeleteUserData; the base returns null, so
        /// these need a subclass that overrides it.
        /// </summary>
        protected virtual string fileName { get { return null; } }

        protected virtual string bucketName { get { return null; } }

        protected virtual IMergeHandler mergeHandler { get { return null; } }

        /// <summary>
        /// Removes only the local signed file; the server bucket is left as it is.
        /// </summary>
        public void DeleteUserData()
        {
            _signedStorage.Delete(fileName); // delete file if exists
        }
    }
}
