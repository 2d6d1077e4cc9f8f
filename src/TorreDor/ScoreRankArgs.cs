/*
 * Options for the next score-rank refresh; ScoreRankMediator resets them after each RefreshView.
 */
namespace TorreDor
{
    public class ScoreRankArgs : IScoreRankArgs
    {
        public float delayShow { get; set; }
        public bool showNPCScore { get; set; }
        public bool refreshSelf { get; set; }

        public void Reset()
        {
            delayShow = 0f;
            showNPCScore = false;
            refreshSelf= false;
        }
    }
}
