/*
 * Reports the current UnityEngine.ScreenOrientation and raises two events with an orientation, one
 * named for preparing a change and one for after it.
 */
using System;
using UnityEngine;
namespace TorreDor
{
    public interface IScreenOrientationService
    {
        UnityEngine.ScreenOrientation currentOrientation { get; }
        event Action<UnityEngine.ScreenOrientation> prepareOrientationChange;
        event Action<UnityEngine.ScreenOrientation> orientationHasChanged;
    }
}
