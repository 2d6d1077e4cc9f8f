/*
 * Steps a level advances by, as the round records them in lastActionType. SWAP is the player's
 * swap move.
 */
namespace TorreDor
{
    public static class LevelStepAction
    {
        public const LastActionType SWAP = LastActionType.Swap;
    }
}
