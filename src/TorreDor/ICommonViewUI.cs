/*
 * The common popup as the map items see it. CloseState gives the buttons that close it, which
 * combine into a popup layout (ICommonConfirm.state): Ok alone is the one-button tip (8), Ok with
 * Close the notice under an icon with a close button (10).
 */
namespace TorreDor
{
    public interface ICommonViewUI
    {
        public static class CloseState
        {
            public const int Close = 2;
            public const int Ok = 8;
        }
    }
}
