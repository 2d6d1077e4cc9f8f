/*
 * View contract for the ad selection dialog. It raises events for closing, for showing and
 * finishing a video ad, for showing and finishing an offer wall, and for claiming a keep-online
 * reward. The caller sets the video ad state from current and open dates, and sets keep-online
 * progress in seconds.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IAdSelectView : IWireableView, IMediatableView
    {
        event Action onClose;
        event Action onVedioAdFinish;
        event Action onShowVedioAd;
        event Action onShowOfferWall;
        event Action onOfferWallFinish;
        event Action onGetKeepOnlineReward;
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate);
        void SetKeepOnlineState(bool active, bool btnEnable, int totalSecond, int currentSecond);
        void ConfirmShowVedioAd();
    }
}
