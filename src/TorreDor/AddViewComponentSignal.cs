/*
 * Declares a Strange signal whose listeners receive a ViewComponent and a string.
 */
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class AddViewComponentSignal : Signal<ViewComponent, string>
    {
    }
}
