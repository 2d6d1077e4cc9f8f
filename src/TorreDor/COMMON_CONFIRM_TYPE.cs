/*
 * Common confirm popup layouts used by the diamond package shop: a plain confirm and cancel (0)
 * and the "not enough diamonds, go to the shop" popup with the diamond icon (2). Same numbering as
 * CommonConfirmState.
 */
namespace TorreDor
{
    public static class COMMON_CONFIRM_TYPE
    {
        public const int NORMAL = 0;
        public const int ADD_DIAMOND = 2;
    }
}
