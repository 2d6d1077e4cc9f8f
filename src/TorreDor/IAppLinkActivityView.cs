/*
 * View contract for the app link activity screen. It raises close and enter-with-id events, is
 * filled from AppLinkConfig entries with a region flag, and handles escape through OnEsc.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor {
    public interface IAppLinkActivityView : IWireableView, IMediatableView
    {
        event Action onClose;
        event Action<int> onEventIn;
        void RefreshItems(System.Collections.Generic.List<AppLinkConfig> configs, bool isJp);
        void OnEsc();
    }
}
