/*
 * Three-state status of the precharge feature; zero is Disabled, so an unset value reads as off.
 */
namespace TorreDor {
	public enum PrechargeFeatureStatusId {
		Disabled = 0,
		Enabled = 1,
		PrefilledWithAFriend = 2,
	}
}
