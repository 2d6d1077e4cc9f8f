/*
 * Energy request view whose only own member is the onCancel event.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISendEnergyRequestView : IWireableView, IMediatableView
    {
        event Action onCancel;
    }
}
