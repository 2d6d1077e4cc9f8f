/*
 * Declares a parameterless signal type that can be injected and listened to on its own.
 */
namespace TorreDor
{
    public class CheckToAddEnergySignal : strange.extensions.signal.impl.Signal
    {
    }
}
