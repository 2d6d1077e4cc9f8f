/*
 * Declares a parameterless signal type that can be injected and listened to on its own.
 */
namespace TorreDor
{
    public class CheckToRefillBoostsSignal : strange.extensions.signal.impl.Signal
    {
    }
}
