/*
 * Says which UI system renders a screen: a plain object, NGUI or uGUI; zero means none.
 */
namespace TorreDor {
	public enum UIScreenTypeId {
		None = 0,
		GameObject = 1,
		NGUI = 2,
		UGUI = 3,
	}
}
