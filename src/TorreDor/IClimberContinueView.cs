/*
 * Contract for the continue dialog. Init takes objective progress, and SetPrice takes a price with
 * a discount flag. It raises buy-continue, continue and resume events; Restart and OnEsc are its
 * other entry points.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IClimberContinueView : IWireableView, IMediatableView
    {
        event Action onBuyContinue;
        event Action onContinue;
        event Action onResumeGame;

        string titleText { get; set; }

        void SetPrice(int price, bool isDiscount);
        void Init(IList<ObjectiveProgress> progress);
        void Restart();
        void OnEsc();
    }
}
