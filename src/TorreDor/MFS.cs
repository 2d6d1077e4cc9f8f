/*
 * Holds request settings: a type, parameters and users to ignore. Reset restores their defaults,
 * and the constructor also calls it.
 */
using Alsanor.Foundation.Json;
using TorreDor;
using System.Collections.Generic;

namespace TorreDor {
    public class MFS : IMFS {
        public List<FacebookUser> ignoreUsers { get; set; }

        public string type { get; set; }
        public Dictionary<string, object> parameters { get; set; }
        public bool includeUsersPlayingGame { get; set; }

        public MFS() {
            Reset();
        }

        public void Reset(){
            type = "";
            ignoreUsers = new List<FacebookUser> ();
            parameters = new Dictionary<string, object>();
            // Users already playing the game are included unless a caller turns this off.
            includeUsersPlayingGame = true;
        }
    }

}
