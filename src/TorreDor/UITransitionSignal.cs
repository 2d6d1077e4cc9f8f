/*
 * Signal carrying a stack string; HandleManagedViewEvent dispatches each new stack on it.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class UITransitionSignal : Signal<string>
    {
    }
}
