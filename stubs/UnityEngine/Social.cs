// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): a local sign-in.
// Authenticate always succeeds and signs in a player whose id comes from TORREDOR_PLAYER_ID ("local-player" if unset).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    class LocalUser : ILocalUser
    {
        public string id { get; private set; }
        public string userName { get; private set; }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            string playerId = Environment.GetEnvironmentVariable("TORREDOR_PLAYER_ID");
            id = string.IsNullOrEmpty(playerId) ? "local-player" : playerId;
            userName = id;
            authenticated = true;
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly ILocalUser localUser = new LocalUser();

        // There is no platform screen to show.
        public static void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI");
        }
    }
}
