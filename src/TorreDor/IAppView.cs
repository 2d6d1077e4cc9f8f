/*
 * Root app view contract: a context view that signals start through AppStarted and exposes the
 * background, UI animation and gacha debug views.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor {
    public interface IAppView : IContextView, IMediatableView {
        void AppStarted();
        
        IMediatableView backgroundView { get; }
        IMediatableView uiAnimation_ugui { get; }

        IGachaDebugView gachaDebugView { get; }
    }
}
