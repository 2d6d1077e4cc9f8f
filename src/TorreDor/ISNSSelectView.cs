/*
 * Contract for a social-network picker view: cancel and network-choice events.
 */
using System;
namespace TorreDor
{
    using Alsanor.Strange.Mediators;

    public interface ISNSSelectView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action<string> onSNSSelect;
    }
}
