/*
 * Log handler delegate and severities, numbered 0 to 5 from NotSet to Silent.
 */
namespace Alsanor.Foundation.Tools
{
	public delegate void LogHandler(string message, SeverityId severity);

	public enum SeverityId
	{
		NotSet = 0,
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Silent = 5
	}
}
