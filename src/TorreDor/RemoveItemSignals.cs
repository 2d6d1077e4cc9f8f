/*
 * Declares item-removal signals: combo dissolving with a bool, a parameterless magneto callback,
 * removal with scoring options, and dissolving one entity.
 */
using strange.extensions.signal.impl;
using Entitas;

namespace TorreDor
{
    public class FindAndDissolveCombosSignal : Signal<bool> { }

    public class HandleMagnetoAnimationDoneSignal : Signal
    {
    }

    public class RemoveAndScoreItemSignal : Signal<Entity, RemoveAndScoreItem.Options> { }

    public class DissolveItemSignal : Signal<Entity> { }
}
