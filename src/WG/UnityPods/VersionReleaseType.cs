/*
 * Release stage enum; Final is zero, so it is also the default value.
 */
namespace WG.UnityPods
{
	public enum VersionReleaseType
	{
		Final = 0,
		ReleaseCandidate = 1,
		Beta = 2,
		Alpha = 3
	}
}
