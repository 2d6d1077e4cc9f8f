/*
 * One leaderboard row; ScoreRankMediator fills it and ScoreRankView displays it.
 */
namespace TorreDor
{
    public class PlayerScore
    {
        public int rank;
        public int score;
        public string avatar;
        public string name;
        public string fb_id;
        public bool self;
    }
}
