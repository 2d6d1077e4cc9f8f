/*
 * A static logger that drops any message whose severity is ordered below MinSeverity, hands the
 * text with its severity to every OnLog subscriber, and then writes it to logHandler when one is
 * set, or otherwise to Unity's console at the matching level. The Assert variants log only when
 * their condition is false and always return the condition, so they can guard an if.
 */
using System;
using Alsanor.Foundation.Tools;

namespace TorreDor
{
    public static class Log
    {
        public static SeverityId MinSeverity = SeverityId.Debug;

        public static LogHandler logHandler;

        public static event Alsanor.Foundation.Tools.LogHandler OnLog;

        public static void Debug(object message)
        {
            Write(message, SeverityId.Debug);
        }

        public static void Info(object message)
        {
            Write(message, SeverityId.Info);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            Write(string.Format(format, args), SeverityId.Info);
        }

        /// <summary>
        /// Details are appended after a space only when non-empty, so ("Load failed", "") logs just
        /// "Load failed".
        /// </summary>
        public static void Warning(object message, string details = "")
        {
            Write(string.IsNullOrEmpty(details) ? message : message + " " + details, SeverityId.Warning);
        }

        public static void Error(object message, string details = "")
        {
            Write(string.IsNullOrEmpty(details) ? message : message + " " + details, SeverityId.Error);
        }

        public static bool Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write("ASSERT : " + message, SeverityId.Error);
            }
            return condition;
        }

        public static bool AssertWarning(bool condition, string message)
        {
            if (!condition)
            {
                Write("ASSERT : " + message, SeverityId.Warning);
            }
            return condition;
        }

        /// <summary>
        /// Only the prefix differs from Assert; it logs at Error and does not throw or stop
        /// anything.
        /// </summary>
        public static bool AssertFatal(bool condition, string message)
        {
            if (!condition)
            {
                Write("FATAL : " + message, SeverityId.Error);
            }
            return condition;
        }

        private static void Write(object message, SeverityId severity)
        {
            // Filtering happens before OnLog, so subscribers never see dropped messages either.
            if (severity < MinSeverity)
            {
                return;
            }
            // Convert.ToString turns a null message into an empty string.
            var text = Convert.ToString(message);
            if (OnLog != null)
            {
                OnLog(text, severity);
            }
            // A set logHandler replaces the Unity console output for every severity, and it
            // receives only the text.
            if (logHandler != null)
            {
                logHandler(text);
            }
            else if (severity >= SeverityId.Error)
            {
                UnityEngine.Debug.LogError(text);
            }
            else if (severity == SeverityId.Warning)
            {
                UnityEngine.Debug.LogWarning(text);
            }
            else
            {
                UnityEngine.Debug.Log(text);
            }
        }
    }
}
