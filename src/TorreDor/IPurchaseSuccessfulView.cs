/*
 * Purchase confirmation view with write-only title and info strings and a close event.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPurchaseSuccessfulView : IWireableView, IMediatableView
    {
        event Action onClose;
        string titleText { set; }
        string infoText { set; }        
    }
}
