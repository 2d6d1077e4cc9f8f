/*
 * Common confirm popup layouts used by the rank screen: a message with one button (5), a tip whose
 * callback the mediator sets (8) and an icon with confirm and cancel (7). Same numbering as
 * CommonConfirmState.
 */
namespace TorreDor
{
    public static class CommonState
    {
        public const int OnlyDescLabel = 5;
        public const int ConfirmCancel_ManagedByMediator = 7;
        public const int OnlyDescLabel_ManagedByMediator = 8;
    }
}
