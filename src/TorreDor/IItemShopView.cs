/*
 * An item shop view that raises cancel and item selection events.
 */
using System;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IItemShopView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action onSelectItem;
    }
}
