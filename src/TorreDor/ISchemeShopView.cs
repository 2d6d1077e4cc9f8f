/*
 * Shop view whose only own member is the onCancel event.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISchemeShopView : IWireableView, IMediatableView
    {
        event Action onCancel;
    }
}
