/*
 * Asks the context to create the mediators registered for a view.
 */
using strange.extensions.signal.impl;

namespace Alsanor.Strange.Mediators
{
    public class MediateViewSignal : Signal<IMediatableView>
    {
    }
}
