/*
 * Declares a parameterless signal, so each added listener is called with no arguments.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class RevertSwappingSignal : Signal
    {
    }
}
