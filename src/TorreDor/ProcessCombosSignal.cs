/*
 * Declares a signal that passes its listeners an IList of Combo objects.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ProcessCombosSignal : Signal<IList<Combo>>
    {
    }
}
