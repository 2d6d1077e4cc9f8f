/*
 * Two-state search state visible only inside this assembly; LookForBlocker is zero, so it is the
 * unset value.
 */
namespace TorreDor {
	internal enum TrickleState {
		LookForBlocker = 0,
		LookForTrickling = 1,
	}
}
