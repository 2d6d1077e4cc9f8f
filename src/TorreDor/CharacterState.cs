/*
 * Character animation states: plain idle, two idle variants, loaded and boost launch.
 */
namespace TorreDor
{
    public enum CharacterState
    {
        idle = 0,
        idle_50 = 1,
        idle_75 = 2,
        loaded = 3,
        boost_launch = 4,
    }
}
