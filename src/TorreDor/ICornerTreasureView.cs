/*
 * Contract for a treasure popup: SetInfo takes description, title and picture, jumpURL is
 * settable, and onClose and OnEsc are also declared.
 */
using System;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ICornerTreasureView : IWireableView, IMediatableView
    {
        event Action onClose;

        void SetInfo(string desc, string title, string pic);

        string jumpURL { get; set; }

        void OnEsc();
    }
}
