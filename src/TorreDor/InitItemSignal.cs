/*
 * Declares parameterless tutorial-hide, hint prepare and hint reset signals. InitItemSignal
 * carries an entity, a string, an int and an InitItemOptionsVO.
 */
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class HideTutorialSignal : Signal
    {
    }

    public class InitItemSignal : Signal<Entity, string, int, InitItemOptionsVO>
    {
    }

    public class PrepareHintSignal : Signal
    {
    }

    public class ResetHintSignal : Signal
    {
    }
}
