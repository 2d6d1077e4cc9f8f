/*
 * Declares signals that search the board and that trigger boss, countdown, hit-box and
 * element-bottle actions.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.signal.impl;

namespace TorreDor
{
    /// <summary>
    /// Listeners receive a dictionary from ColorId to int lists plus a bool, and every listener is
    /// handed the same dictionary reference.
    /// </summary>
    public class FindSolvableColorsSignal : Signal<IDictionary<ColorId, IList<int>>, bool>
    {
    }

    public class FindActivatedSignal : Signal<IList<Entity>>
    {
    }

    public class ActivateBossActionSignal : Signal<int> { }

    public class ActivateBossStunnedActionSignal : Signal<int> { }

    public class ActivateElementBottlePopSignal : Signal { }

    public class ActivateCountDownAddMovesSignal : Signal { }

    public class ActivateTwiceHitBoxSignal : Signal { }

    public class ActivateElementBottleHitSignal : Signal { }
}
