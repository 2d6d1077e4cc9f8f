/*
 * Declares a signal that passes one Entitas entity to its listeners.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class RefillGemSignal : Signal<Entity>
    {
    }
}
