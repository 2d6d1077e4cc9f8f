/*
 * Layouts of the common confirm popup, set on ICommonConfirm.state before "!ShowCommonView". The
 * numbers are the ones the other callers set directly: 0 confirm and cancel buttons, 5 a message
 * with one button, 7 two buttons under an icon, 8 a tip with one button, 10 a notice under an icon.
 */
namespace TorreDor
{
    public static class CommonConfirmState
    {
        public const int TwoButtons = 0;
        public const int CONFIRM = 0;
        public const int ConfirmWithCancle = 0;
        public const int OpenURLConfirmWithCancle = 0;
        public const int OneButton = 5;
        public const int TwoButtonsIcon = 7;
        public const int MSG = 8;
        public const int SingleButton = 8;
        public const int ConfirmState = 10;
    }
}
