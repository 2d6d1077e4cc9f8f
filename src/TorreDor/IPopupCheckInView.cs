/*
 * Check-in popup. It is given a list of ILoginConfig awards with an IRewardDic and the current
 * checkInCount. It also takes a start and over time window and has a call to enable closing.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPopupCheckInView : IWireableView, IMediatableView
    {
        event Action onClose;
        void SetAwardConfig(IList<ILoginConfig> list, IRewardDic dic, int checkInCount);
        void SetCurrentClear(int checkInCount);
        void SetCloseEnable();
        void SetTimeLimit(DateTime start_time, DateTime over_time);
        void OnEsc();
    }
}
