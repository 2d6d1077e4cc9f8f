/*
 * Declares the callback shape that passes a single text message to a subscribed log sink.
 */
namespace TorreDor {
	public delegate void LogHandler(string message);
}
