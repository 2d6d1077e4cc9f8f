/*
 * The app's root context view for headless runs. It creates a HeadlessAppContext, and its view
 * members return null, an empty object or nothing.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class HeadlessAppView : HeadlessContextView, IAppView
    {
        /// <summary>
        /// Callers get null, so any code reading these views must check for null before use.
        /// </summary>
        public IMediatableView[] editorViews { get { return null; } }
        public IMediatableView uiAnimation_ugui { get { return null; } }

        public GachaDebugView _gachaDebugView;
        public IGachaDebugView gachaDebugView { get { return _gachaDebugView; } }
        /// <summary>
        /// Every read builds a new HeadlessMediatableView, so two reads never return the same
        /// object.
        /// </summary>
        public IMediatableView backgroundView { get { return new HeadlessMediatableView(); } }

        protected override IHeadlessHex4Context CreateContext()
        {
            return new HeadlessAppContext(this);
        }

        public void AddGame(string resourceName)
        {

        }

        public void AppStarted()
        {
        }

        public IUIRootView GetUIRootView()
        {
            return null;
        }
    }
}
