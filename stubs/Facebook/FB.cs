// Stands in for the Facebook SDK for Unity (Facebook.Unity): a local stand-in with no network. Init succeeds; nobody
// is logged in until LogInWithReadPermissions, which logs in the local player whose id is TORREDOR_FACEBOOK_ID
// ("local-facebook-player" if unset). Graph calls answer at once with empty data (the player's friends who play are the
// ids listed in TORREDOR_FACEBOOK_FRIENDS), app requests with a local request id. The app was opened through the link in
// TORREDOR_APP_LINK and installed through the deferred link in TORREDOR_DEFERRED_APP_LINK, if set.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
    }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public string Url { get; set; }
        public string TargetUrl { get; set; }

        public static Result Of(Dictionary<string, object> data)
        {
            return new Result { RawResult = MiniJSON.Json.Serialize(data), ResultDictionary = data };
        }

        public static Result Failed(string error)
        {
            return new Result { Error = error, RawResult = "", ResultDictionary = new Dictionary<string, object>() };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        static int lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static string AppId { get; private set; } = "";

        public static void Init(InitDelegate onInitComplete)
        {
            // Nothing is configured or loaded and the callback runs before Init returns, whereas
            // the real SDK initializes asynchronously and reads the configured app id, which here
            // stays empty.
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            // This only logs, whereas the real call sends an app activation event to Facebook.
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string id = Environment.GetEnvironmentVariable("TORREDOR_FACEBOOK_ID");
            // No login dialog appears and every requested permission is granted, so the callback
            // never gets the cancelled or declined results the real SDK can give.
            AccessToken.CurrentAccessToken = new AccessToken
            {
                UserId = string.IsNullOrEmpty(id) ? "local-facebook-player" : id,
                TokenString = "local-token",
                Permissions = new List<string>(permissions ?? new string[0])
            };
            Result result = Result.Of(new Dictionary<string, object>
            {
                { "user_id", AccessToken.CurrentAccessToken.UserId },
                { "access_token", AccessToken.CurrentAccessToken.TokenString }
            });
            result.AccessToken = AccessToken.CurrentAccessToken;
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // "/me?fields=..." answers with the player's id and no friends; "/me/<edge>" with an empty data list; "/<id>"
        // with just that id.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result;
            if (!IsLoggedIn)
            {
                result = Result.Failed("Not logged in");
            }
            else
            {
                string path = query.Split('?')[0];
                var data = new Dictionary<string, object>();
                // The fields named in the query are ignored and any DELETE reports success,
                // whereas the real Graph API answers with the requested fields of the real object.
                if (method == HttpMethod.DELETE)
                {
                    data["success"] = true;
                }
                else if (path == "/me")
                {
                    data["id"] = AccessToken.CurrentAccessToken.UserId;
                    data["first_name"] = AccessToken.CurrentAccessToken.UserId;
                    var friends = new List<object>();
                    foreach (string friend in (Environment.GetEnvironmentVariable("TORREDOR_FACEBOOK_FRIENDS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        friends.Add(new Dictionary<string, object> { { "id", friend }, { "first_name", friend } });
                    }
                    data["friends"] = new Dictionary<string, object> { { "data", friends } };
                }
                else if (path.StartsWith("/me/", StringComparison.Ordinal))
                {
                    data["data"] = new List<object>();
                }
                else
                {
                    data["id"] = path.TrimStart('/');
                }
                result = Result.Of(data);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result result;
            if (!IsLoggedIn)
            {
                result = Result.Failed("Not logged in");
            }
            else
            {
                // No request dialog opens and filters, excludeIds, maxRecipients and data are
                // ignored, whereas the real SDK lets the player choose or cancel the recipients.
                Debug.Log("FB.AppRequest " + title + ": " + message);
                result = Result.Of(new Dictionary<string, object>
                {
                    { "request", Interlocked.Increment(ref lastRequestId).ToString() },
                    { "to", new List<object>(to ?? new string[0]) }
                });
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            AppLink("TORREDOR_APP_LINK", callback);
        }

        static void AppLink(string setting, FacebookDelegate<IAppLinkResult> callback)
        {
            string url = Environment.GetEnvironmentVariable(setting) ?? "";
            if (callback != null)
            {
                // TargetUrl is always empty here, where the real SDK gives the link's target URL.
                callback(new Result { RawResult = "{}", ResultDictionary = new Dictionary<string, object>(), Url = url, TargetUrl = "" });
            }
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                AppLink("TORREDOR_DEFERRED_APP_LINK", callback);
            }
        }
    }

    // Named by a file's using alias only.
    public static class Utilities
    {
    }
}
