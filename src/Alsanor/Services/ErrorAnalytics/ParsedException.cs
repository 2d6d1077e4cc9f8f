/*
 * One error taken from the log: the exception type and message split from the log text
 * ("Type: message"; text longer than MaxParseableExceptionLogSize or without a type keeps the
 * log type as its type), the stack trace lines and string metadata.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
    public class ParsedException
    {
        public LogType LogType { get; private set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string[] StackTrace { get; set; }
        public Dictionary<string, string> Metadata { get; private set; }

        public ParsedException(string condition, string stackTrace, LogType logType)
        {
            LogType = logType;
            Type = logType.ToString();
            Message = condition ?? "";
            StackTrace = (stackTrace ?? "").Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
            Metadata = new Dictionary<string, string>();

            var colon = Message.IndexOf(": ", StringComparison.Ordinal);
            if (Message.Length <= Constants.MaxParseableExceptionLogSize && colon > 0 && Message.IndexOf(' ') > colon)
            {
                Type = Message.Substring(0, colon);
                Message = Message.Substring(colon + 2);
            }
        }
    }
}
