/*
 * Board gem colours: six real colours 0 to 5, then None at 6 and Random at 7, so only values below
 * None name a concrete colour.
 */
namespace TorreDor
{
    public enum ColorId
    {
        Color0 = 0,
        Color1 = 1,
        Color2 = 2,
        Color3 = 3,
        Color4 = 4,
        Color5 = 5,
        None = 6,
        Random = 7,
    }
}
