/*
 * Raised by the event world map when the player drags past the last map shown while the event has
 * more maps to come.
 */
using calmefen.Base;

namespace TorreDor
{
    public class EventWorldMapOutOfMapIndexArg : BaseEventArg
    {
    }
}
