/*
 * Declares a signal whose dispatches carry a string and an arbitrary object.
 */
namespace TorreDor
{
    public class CommonSignal: strange.extensions.signal.impl.Signal<string, object>
    {
    }
}
