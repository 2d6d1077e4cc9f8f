/*
 * The screen of the login bonus for playing on consecutive days. SetDay marks the day reached;
 * onClose is the close button.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IContinousLoginBonusView : IWireableView, IMediatableView
    {
        event Action onClose;

        void SetDay(int day);
    }
}
