/*
 * Popup view that raises onClose and takes a language string through SetLangPic.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPopupCallBackOldPlayerView : IWireableView, IMediatableView
    {
        event Action onClose;
        void SetLangPic(string lang);
    }
}
