/*
 * SetContext gives the view a mission config, a reward and a description, and onClose and onLinkTo
 * report the user's choice.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IUniteView : IWireableView, IMediatableView
    {
        void SetContext(IMissionConfig missionConfig, IReward reward, string description);

        event Action onClose;
        event Action onLinkTo;
    }
}
