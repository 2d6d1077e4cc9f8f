/*
 * Screen slot of a character: off, bottom, middle or top.
 */
namespace TorreDor
{
    public enum CharacterPosition
    {
        off = 0,
        bottom = 1,
        middle = 2,
        top = 3,
    }
}
