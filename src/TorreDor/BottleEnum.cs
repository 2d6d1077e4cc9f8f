/*
 * Bottle phases: waiting, charging and popping.
 */
namespace TorreDor
{
    public enum BottleEnum
    {
        Wait = 0,
        Charge = 1,
        Pop = 2,
    }
}
