/*
 * Collects the errors, exceptions and failed assertions the app logs (warnings too when asked),
 * at most maxReportsPerSession of them, as ParsedExceptions tagged with the SBS id. Each one goes
 * through the registered updaters before it is kept in Reports.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
    public static class ErrorAnalytics
    {
        public static readonly List<ParsedException> Reports = new List<ParsedException>();
        public static readonly List<IParsedExceptionUpdater> Updaters = new List<IParsedExceptionUpdater>();

        private static string _sbsId;
        private static int _maxReportsPerSession;
        private static bool _includeWarnings;

        public static void Init(string sbsId, int maxReportsPerSession, bool includeWarnings)
        {
            _sbsId = sbsId;
            _maxReportsPerSession = maxReportsPerSession;
            _includeWarnings = includeWarnings;
            Application.logMessageReceived -= HandleLog;
            Application.logMessageReceived += HandleLog;
        }

        private static void HandleLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Log || (type == LogType.Warning && !_includeWarnings))
            {
                return;
            }

            lock (Reports)
            {
                if (Reports.Count >= _maxReportsPerSession)
                {
                    return;
                }

                var parsed = new ParsedException(condition, stackTrace, type);
                parsed.Metadata[Constants.MetaPrefix + "sbs_id"] = _sbsId;
                foreach (var updater in Updaters)
                {
                    updater.UpdateParsedException(parsed);
                }
                Reports.Add(parsed);
            }
        }
    }
}
