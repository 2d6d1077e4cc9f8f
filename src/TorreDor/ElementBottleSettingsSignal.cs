/*
 * StrangeIoC signal that passes one int to its listeners on Dispatch.
 */
using strange.extensions.signal.impl;

namespace TorreDor {
    public class ElementBottleSettingsSignal : Signal<int> {

    } // class ElementBottleSettingsSignal
} // namespace TorreDor
