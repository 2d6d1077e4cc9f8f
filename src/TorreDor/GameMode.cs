/*
 * Game run mode: initialising or running.
 */
namespace TorreDor
{
    public enum GameMode
    {
        Init = 0,
        Running = 1,
    }
}
