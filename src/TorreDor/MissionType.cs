/*
 * Kinds of pay-check mission progress, sent as MissionVO.mission_type through
 * PayCheckMissionDoneSignal. PayCheckMissionDone handles 1 (a single purchase of a given price),
 * 2 (total currency bought) and 3 (total currency spent); every way of spending currency counts as
 * 3, so the spend names share that number.
 */
namespace TorreDor
{
    public static class MissionType
    {
        public const int PAY = 1;
        public const int GET_PREMIUM = 2;
        public const int USE_PREMIUM = 3;
        public const int COST = 3;
        public const int COST_DIAMOND = 3;
        public const int BUY_ITEM = 3;
    }
}
