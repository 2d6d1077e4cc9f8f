/*
 * Marks a pipe segment as the first, inner or last piece of a line; values start at one.
 */
namespace TorreDor {
	public enum PIPE_TYPE_ENUM {
		LINE_START = 1,
		MIDDLE = 2,
		LINE_END = 3,
	}
}
