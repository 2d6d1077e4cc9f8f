/*
 * Declares combo and possible-move search signals that share a list, int-list and bool shape. A
 * creation signal carries an int and a ReturnValue<int>.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class FindCombosSignal : Signal<IList<Combo>, IList<int>, bool>
    {
    }

    public class FindPossibleMovesSignal : Signal<IList<PossibleMove>, IList<int>, bool>
    {
    }

    public class CreatePossibleMovesSignal : Signal<int, ReturnValue<int>>
    {
    }
}
