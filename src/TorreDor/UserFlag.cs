/*
 * Per-user markers for having been invited and for prompting a rename, numbered from one.
 */
namespace TorreDor {
	public enum UserFlag {
		Invited = 1,
		ShowRename = 2,
	}
}
