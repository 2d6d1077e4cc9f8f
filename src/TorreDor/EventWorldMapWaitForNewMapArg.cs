/*
 * Raised by the event world map when the player reaches a map page that opens later; the listener
 * tells when the next page opens.
 */
using calmefen.Base;

namespace TorreDor
{
    public class EventWorldMapWaitForNewMapArg : BaseEventArg
    {
    }
}
