/*
 * Registers the game's model and helper types with the injection binder as singletons. Every
 * command and mediator in the context that injects one of these interfaces receives the same
 * shared instance and sees the state that others left in it.
 */
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class BindGameModels : Command
	{
		public override void Execute()
		{
			BindModel<ICrossContextSignalCache, CrossContextSignalCache>();
			// BindGameMediators injects this mapping, so this binding has to be in place before
			// that command runs.
			BindModel<IMediatorMapping, MediatorMapping>();
			BindModel<IMediatorCache, MediatorCache>();
			BindModel<IEntityCache, EntityCache>();
			BindModel<IGamePhases, GamePhases>();
			BindModel<IBoard, Board>();
            BindModel<ILayerMap, LayerMap>();
            BindModel<ICurrentMove, Move>();
			BindModel<IScore, Score>();
			BindModel<IObjectives, Objectives>();
            BindModel<IRound, Round>();
			BindModel<IViralSpread, ViralSpread>();
			BindModel<IClimber, Climber>();
			BindModel<IColorSweeps, ColorSweeps>();
			BindModel<ICompanion, Companion>();
            BindModel<IDropping, Dropping>();
            BindModel<IItemHelper, ItemHelper>();
			BindModel<IAnimationHelper,AnimationHelper>();
			BindModel<IHint, Hint>();
			BindModel<IItemFactory, ItemFactory>();
			BindModel<ILastHurrah, LastHurrah>();
			BindModel<IOverlayText, OverlayText>();
			BindModel<IBoss, Boss>();
			BindModel<IBoost, Boost>();
			BindModel<IConnections, Connections>();
			BindModel<IAdaptiveColorSpawning, AdaptiveColorSpawning>();
			BindModel<IFindPossibleMovesHelper, FindPossibleMovesHelper>();
			BindModel<IFindCombosHelper, FindCombosHelper>();
			BindModel<IPassiveSkillDataPerRound_Game, PassiveSkillDataPerRound_Game>();

			// These three types are bound by their concrete type with no interface, so they can
			// only be injected by class name. Each is still a single shared instance.
			injectionBinder.Bind<RecycleSystem>().ToSingleton();
			injectionBinder.Bind<ReloadAfterSwap>().ToSingleton();
			injectionBinder.Bind<ReloadBeforeHandleItemSystem>().ToSingleton();
		}

		void BindModel<TInterface, T>()
		{
			injectionBinder.Bind<TInterface>().To<T>().ToSingleton();
		}
	}
}
