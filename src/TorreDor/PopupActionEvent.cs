/*
 * UI flow events sent by the lives and energy popups through ManagedViewEventSignal. Each is the
 * "!Event" part of a "caller!Event" id, so a popup can send one as it is or prefixed with its own
 * screen id.
 */
namespace TorreDor
{
    public static class PopupActionEvent
    {
        public const string Cancel = "!Cancel";
        public const string Close = "!Close";
        public const string AskFriends = "!AskFriends";
        public const string AddLives = "!AddLives";
        public const string AddCurrency = "!AddCurrency";
        public const string ShowCommonView = "!ShowCommonView";
        public const string ForceShowRank = "!ForceShowRank";
        public const string ForceShowRankEvent = "!ForceShowRankEvent";
    }
}
