/*
 * Pulls the text between square brackets out of a log message, but only when the logging flag is
 * set, and that flag starts false.
 */
using System.Text.RegularExpressions;

namespace TorreDor {
	public static class UnityLogHandler {
		private static bool logEnable = false;

		public static void Log(string message) {
			if (!logEnable) {
				return;
			}

			string strLine = Regex.Match(message, @"\[([^)]*)\]").Groups[1].Value;
		}
	}
}
