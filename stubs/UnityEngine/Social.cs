// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): a local sign-in.
// Authenticate always succeeds and signs in a player whose id comes from TORREDOR_PLAYER_ID ("local-player" if unset);
// the achievements reported while signed in are kept for that player.
using System;
using System.Collections.Generic;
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
        public bool authenticated { get; internal set; }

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

        static readonly Dictionary<string, List<string>> achievements = new Dictionary<string, List<string>>();

        // A completed achievement (progress 100) is kept for the signed-in player; signed out, the report fails.
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (localUser.authenticated && progress >= 100.0)
            {
                List<string> ids;
                if (!achievements.TryGetValue(localUser.id, out ids))
                {
                    achievements[localUser.id] = ids = new List<string>();
                }
                if (!ids.Contains(achievementID))
                {
                    ids.Add(achievementID);
                }
            }
            if (callback != null)
            {
                callback(localUser.authenticated);
            }
        }

        // There is no platform screen to show: the signed-in player's achievements are written to the log.
        public static void ShowAchievementsUI()
        {
            List<string> ids;
            achievements.TryGetValue(localUser.id ?? "", out ids);
            Debug.Log("Social.ShowAchievementsUI: " + string.Join(", ", ids ?? new List<string>()));
        }
    }
}
