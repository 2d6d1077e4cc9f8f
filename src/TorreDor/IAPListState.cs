/*
 * Common confirm popup layout that offers to open the shop when currency or coins run short (the
 * icon names the currency). Same numbering as CommonConfirmState.
 */
namespace TorreDor
{
    public static class IAPListState
    {
        public const int START_PURCHASE = 2;
    }
}
