/*
 * Contract for the boost bar: activateBoost carries three ints, with write-only visibility, bubble
 * toggling and accept button activation.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostsView : IMediatableView
    {
        event Action<int, int, int> activateBoost;
        bool visible { set; }

        void ShowBubble(bool visible);
        void ActivateAcceptButton(bool isActive);
    }

}
