/*
 * Common confirm popup layouts used by the bottom HUD: a tip with one button (8) and a reward icon
 * with its count and one button (1). Same numbering as CommonConfirmState.
 */
namespace TorreDor
{
    public static class CommonConfirmUIState
    {
        public const int STATE_WITH_ICON = 1;
        public const int STATE_TIP_ONLY = 8;
    }
}
