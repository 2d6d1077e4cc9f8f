/*
 * Declares a signal that passes a single Entitas entity to each listener.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ResetItemSignal : Signal<Entity>
    {
    }
}
