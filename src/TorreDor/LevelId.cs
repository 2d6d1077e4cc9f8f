/*
 * Identifies the level a signal context is made for. SyncSignalContext takes one when it is
 * created; nothing reads anything from it.
 */
namespace TorreDor
{
    public class LevelId
    {
    }
}
