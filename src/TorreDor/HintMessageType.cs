/*
 * Kinds of hint message: none, cascade, hint or companion.
 */
namespace TorreDor
{
    public enum HintMessageType
    {
        None = 0,
        Cascade = 1,
        Hint = 2,
        Companion = 3,
    }
}
