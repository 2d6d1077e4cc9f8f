/*
 * Declares item-move signals. The delayed variant takes an IMoveTime where the other two take a
 * plain float.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class MoveItemToSignal : Signal<Entity, int, float, bool>
    {
    }

    public class MoveItemToHalfReturnSignal : Signal<Entity, int, float, bool>
    {
    }

    public class DelayMoveItemToSignal : Signal<Entity, int, IMoveTime, bool>
    {
    }
}
