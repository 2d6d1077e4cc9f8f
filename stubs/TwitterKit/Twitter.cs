// Stands in for Twitter Kit for Unity (TwitterKit.Unity): LogIn starts a local session at once (user id from
// TORREDOR_TWITTER_ID, "local-twitter-player" if unset) and Compose writes the tweet to the log and reports it sent.
using System;
using System.Threading;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        public long id;
        public string userName;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public static class Twitter
    {
        static int lastTweetId;

        public static TwitterSession Session { get; private set; }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            string name = Environment.GetEnvironmentVariable("TORREDOR_TWITTER_ID");
            // Twitter Kit opens a sign-in flow that can fail, but this stub builds a session with
            // id 1 at once and never calls failureCallback.
            Session = new TwitterSession { id = 1, userName = string.IsNullOrEmpty(name) ? "local-twitter-player" : name };
            if (successCallback != null)
            {
                successCallback(Session);
            }
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
            Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            if (session == null)
            {
                if (failureCallback != null)
                {
                    failureCallback(new ApiError { code = 401, message = "Not logged in" });
                }
                return;
            }
            Debug.Log("Twitter.Compose as " + session.userName + ": " + text + " " + string.Join(" ", hashtags ?? new string[0]) + " " + imageUri);
            if (successCallback != null)
            {
                successCallback(Interlocked.Increment(ref lastTweetId).ToString());
            }
        }
    }
}
