/*
 * Declares a signal that passes its listeners a list of Entitas entities.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class HandleDroppingSignal : Signal<IList<Entity>>
    {
    }
}
