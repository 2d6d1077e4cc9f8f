/*
 * The transition state is get-only here, so RegisterTransition, UnregisterTransition and
 * RegisterTransitionDuration are the declared ways to change it.
 */
namespace TorreDor
{
	public interface IUITransitionState
	{
		bool transitionsActive{ get;}
		int amountViewsInTransition{ get;}
		float transitionDuration{ get;}
		void RegisterTransition ();
		void UnregisterTransition ();
		void RegisterTransitionDuration (float duration);
	}
}
