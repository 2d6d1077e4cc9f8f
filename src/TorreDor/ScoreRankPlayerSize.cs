/*
 * Sorting orders for the animated heads that ScoreRankPlayer.SetHead draws in the HUD layer. small
 * is the head on the map and rank rows, at the order the rank screen uses (12).
 */
namespace TorreDor
{
    public static class ScoreRankPlayerSize
    {
        public const int small = 12;
    }
}
