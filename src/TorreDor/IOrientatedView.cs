/*
 * Mediatable view that takes a UnityEngine.ScreenOrientation, exposes the currently active view as
 * another IMediatableView, and raises wireUp.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IOrientatedView : IMediatableView
    {
        event Action wireUp;
        IMediatableView currentView { get; }
        void SetOrientation(UnityEngine.ScreenOrientation orientation);
    }
}
