/*
 * Polls Screen.orientation every frame and raises two events whenever it differs from the last
 * value seen, with the public testOrientation field able to replace the real reading. Start
 * records the initial orientation, so no event fires for the starting state.
 */
#region Usings

using System;

using UnityEngine;

using Alsanor.Foundation.Json;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.KeyValueStore;
using Alsanor.Lambda.Data;

#endregion

namespace TorreDor
{
    public class ScreenOrientationService : MonoBehaviour, IScreenOrientationService
    {
        private ScreenOrientation _currentOrientation;

        /// <summary>
        /// Both events start with an empty handler, so Update can raise them without a null check.
        /// </summary>
        public event Action<ScreenOrientation> prepareOrientationChange = o => { };
        public event Action<ScreenOrientation> orientationHasChanged = o => { };
        public ScreenOrientation currentOrientation { get { return _currentOrientation; } }

        /// <summary>
        /// Any nonzero value replaces the device reading in Update; 0 means the real orientation is
        /// used.
        /// </summary>
        public ScreenOrientation testOrientation;

        private void Start()
        {
            _currentOrientation = Screen.orientation;
        }

        private void Update()
        {
            ScreenOrientation newOrientation = Screen.orientation;
            if (testOrientation != 0)
            {
                newOrientation = testOrientation;
            }

            if (newOrientation != _currentOrientation)
            {
                _currentOrientation = newOrientation;
                Log.Info("DEVICE ORIENTATION : SCREEN ORIENTATION CHANGED TO " + _currentOrientation);
                // prepareOrientationChange always fires before orientationHasChanged, and
                // currentOrientation already holds the new value when either runs.
                prepareOrientationChange(_currentOrientation);
                orientationHasChanged(_currentOrientation);
            }
        }

        public static void SetupScreenOrientation()
        {
        }
    }
}
