/*
 * The player's id on the game server, as GetPitayaUserIDData returns it once the user ids have
 * been fetched; purchase tracking, ranking and analytics login read user_id from it.
 */
using System;

namespace Pitaya.Services
{
    [Serializable]
    public class PitayaUserIDData
    {
        public string user_id { get; set; }
    }
}
