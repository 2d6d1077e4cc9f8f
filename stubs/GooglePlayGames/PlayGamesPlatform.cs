// Stands in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi and the types the copied
// BasicApi contracts name): sign-in signs in the local player of UnityEngine.Social (its id comes from
// TORREDOR_PLAYER_ID), whose sign-in state is the platform's; there is no web client id, so no id token.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        /// <summary>
        /// The configuration is dropped here, whereas the plugin keeps it and applies it.
        /// </summary>
        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        // Makes this the platform behind UnityEngine.Social (whose local user is the one signed in here).
        public static PlayGamesPlatform Activate()
        {
            // Social.Active is left unchanged here, whereas the plugin's Activate sets it to this
            // platform.
            return Instance;
        }

        /// <summary>
        /// silent is ignored here, and the sign-in always goes through Social.localUser; with
        /// silent set, the plugin tries without showing its sign-in screen.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Social.localUser.Authenticate(success =>
            {
                if (DebugLogEnabled)
                {
                    Debug.Log("PlayGamesPlatform: signed in " + success + " as " + Social.localUser.id);
                }
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public bool IsAuthenticated()
        {
            return Social.localUser.authenticated;
        }

        public void SignOut()
        {
            ((UnityEngine.SocialPlatforms.LocalUser)Social.localUser).authenticated = false;
        }

        public string GetIdToken()
        {
            return null;
        }
    }

    public static class GameInfo
    {
        public static bool WebClientIdInitialized()
        {
            return false;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork = 1,
        ReadNetworkOnly = 2
    }

    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
        public string EndpointId;
        public string Name;
        public string ServiceId;
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription;
        public byte[] UpdatedPngCoverImage;
        public TimeSpan? UpdatedPlayedTime;
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }
}

namespace GooglePlayGames.BasicApi.Video
{
    public class VideoCapabilities
    {
    }

    public enum VideoCaptureMode
    {
        Unknown = -1,
        File = 0,
        Stream = 1
    }

    public enum VideoCaptureOverlayState
    {
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }

    public class VideoCaptureState
    {
    }
}
