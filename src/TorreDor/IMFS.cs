/*
 * Contract for a multi-friend-selector request: its type, parameters and which friends to leave
 * out or include.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMFS
    {
        List<FacebookUser> ignoreUsers { get; set; }
        string type { get; set; }
        Dictionary<string, object> parameters { get; set; }
        bool includeUsersPlayingGame { get; set; }
    }
}
