/*
 * Selection view raising onCancel, or onSNSSelect with the chosen string.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISNSSelectSpecificView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action<string> onSNSSelect;
    }
}
