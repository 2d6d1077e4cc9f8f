/*
 * Parameterless StrangeIoC signal whose listeners receive no arguments when it is dispatched.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class EscSignal : Signal { }

}
