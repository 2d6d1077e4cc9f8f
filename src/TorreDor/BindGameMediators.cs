/*
 * Registers with the injected mediator mapping which mediator type serves each game view
 * interface.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class BindGameMediators : Command
	{
		/// <summary>
		/// BindGameModels binds IMediatorMapping to a singleton MediatorMapping. When that binding
		/// is the one in force, this command has to run after BindGameModels for the property to be
		/// filled.
		/// </summary>
		[Inject]
		public IMediatorMapping mediatorMap { get; set; }

		public override void Execute()
		{
			mediatorMap.Register<IGameContextView, GameContextMediator>();
			mediatorMap.Register<IBoardView, BoardMediator>();
			mediatorMap.Register<ICompanionView, CompanionMediator>();
			mediatorMap.Register<IBoostsView, BoostsMediator>();
			// Three separate view interfaces share BoostButtonMediator, so a change to that
			// mediator affects all three button views.
			mediatorMap.Register<IBoostButtonView1, BoostButtonMediator>();
			mediatorMap.Register<IBoostButtonView2, BoostButtonMediator>();
			mediatorMap.Register<IBoostButtonView3, BoostButtonMediator>();
			mediatorMap.Register<IBoostBubbleView, BoostBubbleMediator>();
			mediatorMap.Register<ITutorialUIView, TutorialUIMediator>();
			mediatorMap.Register<ITutorialView, TutorialMediator>();
			mediatorMap.Register<ICharacterView, CharacterMediator>();
			mediatorMap.Register<IArrowView, ArrowMediator>();
		}
	}
}
