/*
 * Asks the event shop tooltip to show the description of one shop entry under that entry.
 */
using calmefen.Base;

namespace TorreDor
{
    public class EventShopItemTipsArg : BaseEventArg
    {
        public EventShopItemView itemView;
    }
}
