/*
 * Declares item-stack signals. The board init variant carries an int, a LayerId-to-Entity
 * dictionary and a bool.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class AddNewItemStackSignal : Signal<int>
    {
    }

    public class InitBoardItemStackSignal : Signal<int, IDictionary<LayerId, Entity>, bool>
    {
    }
}
