/*
 * Acts as the app's root context view. It exposes the background, UGUI animation and gacha debug
 * views from its serialized fields through interface properties. It records each prefab it spawns
 * as a sub view in a dictionary keyed by prefab id, and it supplies an AppContext bound to itself.
 * Awake installs the log handler before base startup runs, and AppStarted deletes a startup marker
 * file from persistent storage.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class AppView : ContextView, IAppView
    {
        /// <summary>
        /// Keyed by prefab id, so creating the same prefab again overwrites the entry and only the
        /// latest instance per id is kept.
        /// </summary>
        private readonly IDictionary<string, IMediatableView> _attachedPrefabs = new Dictionary<string, IMediatableView>();

        public UIAnimationView_UGUI _uiAnimation_ugui;
        public BackgroundView appBackgroundView;
        public GachaDebugView _gachaDebugView;

        public IMediatableView backgroundView
        {
            get
            {
                return appBackgroundView;
            }
        }

        public IMediatableView uiAnimation_ugui
        {
            get
            {
                return _uiAnimation_ugui;
            }
        }

        public override IDictionary<string, IMediatableView> attachedPrefabs
        {
            get
            {
                return _attachedPrefabs;
            }
        }

        /// <summary>
        /// Spawns the prefab under this view's GameObject, records it in attachedPrefabs and
        /// returns the new view.
        /// </summary>
        public override IMediatableView CreateSubView(string prefabId)
        {
            var newView = ViewUtilitites.CreateSubView(prefabId, this.gameObject);
            attachedPrefabs[prefabId] = newView;

            return newView;
        }

        public IGachaDebugView gachaDebugView
        {
            get
            {
                return _gachaDebugView;
            }
        }

        /// <summary>
        /// The log handler is set before base.Awake, so logging from base startup onward already
        /// goes through UnityLogHandler.Log.
        /// </summary>
        protected override void Awake()
        {
            Log.logHandler = new LogHandler(UnityLogHandler.Log);
            base.Awake();
        }

        /// <summary>
        /// Returns a new AppContext bound to this view on every call.
        /// </summary>
        public override IHex4Context GetContext() {
            return new AppContext(this);
        }

        public void AppStarted()
        {
            RemoveSafeStartupFile();
        }

        public override void ContextStarted()
        {
        }

        /// <summary>
        /// Deletes the file named safe_startup in Application.persistentDataPath and logs an info
        /// line. If the file is absent, an error is logged instead and nothing is deleted.
        /// </summary>
        private void RemoveSafeStartupFile()
        {
            var safeStartupFilePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "safe_startup");
            if (System.IO.File.Exists(safeStartupFilePath))
            {
                System.IO.File.Delete(safeStartupFilePath);
                Log.Info("INIT : REMOVED SAFE STARTUP FILE");
            }
            else
            {
                Log.Error("Safe startup file did not exist at the end of startup");
            }
        }

        /// <summary>
        /// Uses Unity's FindObjectOfType, so it returns an active NGUIRootView from the loaded
        /// scenes, or null when there is none.
        /// </summary>
        public IUIRootView GetUIRootView()
        {
            return UnityEngine.Object.FindObjectOfType<NGUIRootView>();
        }
    }
}
