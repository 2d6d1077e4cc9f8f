/*
 * Result codes for a social worker call; Success is zero, the default value.
 */
namespace SWorker
{
	public enum SocialWorkerResult
	{
		Success = 0,
		NotAvailable = 1,
		Error = 2
	}
}
