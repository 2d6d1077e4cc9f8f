/*
 * Holds a read-only maximum coin count and the settable current CoinPackage.
 */
namespace TorreDor
{
    public interface ICoin
    {
        int maxCoin { get; }
        CoinPackage currentPackage { get; set; }
    }
}
