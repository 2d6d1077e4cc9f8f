/*
 * One social sign-in identity (Game Center or Google Play) to bind to, or look up for, the game
 * account: the provider's display name, used in the conflict texts, and the player's id there.
 */
using System;

namespace Pitaya.Services
{
    [Serializable]
    public class SocialData
    {
        public string SocialName { get; set; }
        public string SocialID { get; set; }
    }
}
