/*
 * Selects a plist format; Auto is zero and so the default value.
 */
namespace PlistCS
{
	public enum plistType
	{
		Auto = 0,
		Binary = 1,
		Xml = 2
	}
}
