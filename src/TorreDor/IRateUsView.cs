/*
 * Rating prompt with write-only title, caption and two button labels, raising onRateUs or
 * onDecline.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IRateUsView : IWireableView, IMediatableView
    {
        event Action onRateUs;
        event Action onDecline;

        string titleText { set; }
        string captionText { set; }
        string rateUsText { set; }
        string declineText { set; }
    }
}
