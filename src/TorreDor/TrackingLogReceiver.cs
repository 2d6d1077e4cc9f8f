/*
 * Offers a static log entry point that takes a message and a severity and discards both.
 */
using Dradeto.Alsanor.SDK.Logging;

namespace TorreDor {
	public class TrackingLogReceiver {
		public static void Log(string message, SeverityId severity) {
		}
	}
}
