/*
 * Offers a static log entry point that takes a message and a severity and discards both.
 */
using Alsanor.Foundation.Tools;

namespace TorreDor {
	public class TrackingLogReceiver {
		public static void Log(string message, SeverityId severity) {
		}
	}
}
