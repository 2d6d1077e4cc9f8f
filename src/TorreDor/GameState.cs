/*
 * States a round can end in, as RoundStats records them. Finished is a round played out to its
 * end without winning, as opposed to one the player quit.
 */
namespace TorreDor
{
    public static class GameState
    {
        public const RoundStats.Result Finished = RoundStats.Result.Lost;
    }
}
