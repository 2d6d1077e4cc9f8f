/*
 * Declares a signal that carries a ReturnValue<ColorId>, a string, an int list and an int.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class SpawnItemOnColorsSignal : Signal<ReturnValue<ColorId>, string, List<int>, int> { }
}
