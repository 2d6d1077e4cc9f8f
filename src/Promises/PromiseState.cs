/*
 * Tracks a promise's state in one byte; a default value is Unfulfilled.
 */
namespace Promises
{
	public enum PromiseState : byte
	{
		Unfulfilled = 0,
		Pending = Unfulfilled,
		Failed = 1,
		Fulfilled = 2
	}
}
