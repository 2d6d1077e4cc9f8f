/*
 * Declares boost-bubble and discount signals, each of which leads with a bool argument.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class ShowBoostBubbleSignal : Signal<bool, BoostType, ISkill> { }

    public class ShowBoostButtonDiscountSignal : Signal<bool, int> { }
}
