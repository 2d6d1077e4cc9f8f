/*
 * Kinds of player action as the round records them in lastActionType. Command is an ordinary
 * move, a swap, as opposed to using a boost or the companion; the boss only acts after one.
 */
namespace TorreDor
{
    public static class ActionType
    {
        public const LastActionType Command = LastActionType.Swap;
    }
}
