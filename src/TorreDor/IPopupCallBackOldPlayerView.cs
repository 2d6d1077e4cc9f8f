using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using TorreDor.Level;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPopupCallBackOldPlayerView : IWireableView, IMediatableView
    {
        event Action onClose;
        void SetLangPic(string lang);
    }
}
