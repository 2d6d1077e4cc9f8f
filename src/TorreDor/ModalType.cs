/*
 * Common confirm popup layouts the common view mediator reacts to. ShopDunkaResource is the
 * received-rewards list (state 15, filled from mailRewardIcons); it has its own clipped list, so
 * the views under it redraw their clipping (RefreshClipSignal) when it closes.
 */
namespace TorreDor
{
    public static class ModalType
    {
        public const int ShopDunkaResource = 15;
    }
}
