/*
 * Game run mode: initialising or running.
 */
namespace TorreDor
{
    public enum GameMode
    {
        Init = 0,
        Running = 1,
        StartUp = 2,
        quest = 3,
    }
}
