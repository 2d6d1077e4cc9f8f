/*
 * Contract for the post-purchase dialog: the texts and info icon index are write-only, and
 * onContinue is its only event.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostPurchaseSuccessfulView : IWireableView, IMediatableView
    {
        event Action onContinue;

        string title { set; }
        string info { set; }
        string buttonText { set; }
        string amountText { set; }
        int infoIconIndex { set; }
    }
}
