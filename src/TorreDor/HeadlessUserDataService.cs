/*
 * Headless implementations. The user data service loads null and ignores every write, sync, pull,
 * conflict and delete. The context view builds its context in Awake and reports one root view of
 * screen type None. That root view has no attached prefabs and returns null for every sub-view
 * request.
 */
namespace TorreDor
{
    using System;
    using System.Collections.Generic;
    using Alsanor.Foundation.Json;

    public class HeadlessUserDataService : IUserDataService
    {
        public JSONNode LoadFromDisk()
        {
            return null;
        }

        public void WriteToDisk(JSONNode data)
        {
        }

        /// <summary>
        /// The callback is never invoked, so a caller waiting on it does not continue.
        /// </summary>
        public void SynchronizeWithNetwork(JSONNode data, Action<bool> callback = null)
        {
        }

        public void PullSaveData(Action<bool> callback = null)
        {
        }

        public void PostHandleDataConflict(JSONNode mergeData)
        { }

        public RefreshUserSignal refreshUserSignal { get; set; }

        public object dataLock { get; set; }

        public JSONNode data { get; set; }

        public ServiceState state { get; set; }

        public void DeleteUserData()
        {
        }
    }

    public abstract class HeadlessContextView : HeadlessMediatableView, IHeadlessContextView
    {
        protected IHeadlessHex4Context _context;

        /// <summary>
        /// Subclasses supply the context; Awake stores it in _context.
        /// </summary>
        protected abstract IHeadlessHex4Context CreateContext();

        /// <summary>
        /// Returns null until Awake has run.
        /// </summary>
        public IHex4Context GetContext()
        {
            return _context;
        }

        public IHeadlessHex4Context context
        {
            get
            {
                return _context;
            }
        }

        public virtual void Awake()
        {
            _context = CreateContext();
        }

        public IUIRootView[] GetUIRootViews()
        {
            // Builds a new root view on every call rather than caching one.
            return new IUIRootView[]{new HeadlessUIRootView()};
        }
    }
    public class HeadlessUIRootView : IUIRootView
    {
        public UIScreenTypeId rootType
        {
            get
            {
                return UIScreenTypeId.None; 
            }
        }

        public IDictionary<string, Alsanor.Strange.Mediators.IMediatableView> attachedPrefabs
        {
            get
            {
                // A new empty dictionary is returned on each get, so anything added to it is lost.
                return new Dictionary<string, Alsanor.Strange.Mediators.IMediatableView>();
            }
        }

        public  Alsanor.Strange.Mediators.IMediatableView CreateSubView(string prefabId)
        {
            // Logs the prefab id and returns null, so callers must handle a null sub-view.
            Log.Info("IGNORING SUB VIEW CREATION "+prefabId);
            return null; 
        }
    }
}
