/*
 * Binds signals that have no command bound to them in BindGameCommands as injection singletons, so
 * whoever dispatches one and whoever listens to it hold the same instance.
 */
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class BindGameSignals : Command
	{
		public override void Execute()
		{
			BindSignal<EmptySignal>();
			BindSignal<AddViewComponentSignal>();
			BindSignal<AddTouchColliderSignal>();
			BindSignal<ShowTutorialStepSignal>();
			BindSignal<HideTutorialSignal>();
			BindSignal<ShowCompanionCharacterSignal>();
			BindSignal<SetCompanionCharacterStateSignal>();
			BindSignal<ShowBoostsBarSignal>();
			// LockBoardTapAndDrag and InitGameViews are bound here as signals even though their
			// names lack the Signal suffix.
			BindSignal<LockBoardTapAndDrag>();
			BindSignal<InitGameViews>();
		}

		IInjectionBinding BindSignal<T>()
		{
			return injectionBinder.Bind<T>().ToSingleton();
		}
	}
}
