/*
 * Contract for a screen whose showing and hiding the UI flow drives: Show, Hide with a callback,
 * named show/hide animations, and the shared transition state they register with.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IManagedView : IOrientatedView
    {
        IUITransitionState uiTransitionState { set; }

        void Show();
        void Hide(Action callback);
        void TriggerAnimation(string animationTrigger, bool delayStart = false, Action callback = null);
    }
}
