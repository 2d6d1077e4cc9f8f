/*
 * One head the player can pick as profile picture, known by the head id kept in IUser.head.
 */
namespace TorreDor
{
    public class HeadData
    {
        public int id;
    }
}
