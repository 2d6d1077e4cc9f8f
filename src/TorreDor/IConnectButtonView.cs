/*
 * Contract for the login button: write-only text, active and visible flags, a read-only canLogout,
 * Refresh, and an onClick event.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IConnectButtonView : IMediatableView
    {
        event Action onClick;
        string loginButtonText {set;}
        bool isActive {set;}
        bool isVisible {set;}
        bool canLogout { get; }
        void Refresh();
    }
}
