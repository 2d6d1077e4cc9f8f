/*
 * Declares spawn signals, and the custom variant adds a string after the int and entity.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class SpawnItemSignal : Signal<int, Entity>
    {
    }

    public class CustomSpawnItemSignal : Signal<int, Entity, string>
    {
    }
}
