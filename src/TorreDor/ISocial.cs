/*
 * Exposes one settable flag, showPlayWithFriends, and no other member.
 */
namespace TorreDor
{
    public interface ISocial
    {
        bool showPlayWithFriends { get; set; }
    }
}
