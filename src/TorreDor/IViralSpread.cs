/*
 * Holds settable spreading state: two flags and a count of moves without a spread.
 */
namespace TorreDor
{
    public interface IViralSpread
    {
        bool isSpreading { get; set; }

        int movesWithoutSpread { get; set; }

        bool isSpiderSpreading { get; set; }
    }
}
