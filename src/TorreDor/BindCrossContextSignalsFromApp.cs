/*
 * Binds the signals shared between the app context and other contexts as cross-context singletons.
 * These cover game control, missions, tutorials, world map, tracking and the editor. Because each
 * binding goes to the cross-context binder, a signal such as GameEndedSignal that is dispatched in
 * one context reaches listeners in any other context that injects the same type. The grouping
 * comments only aid reading: each BindSignal call is independent, and no type is bound twice, so
 * the order of calls within Execute has no effect.
 */
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

namespace TorreDor
{
	public  class BindCrossContextSignalsFromApp : Command
	{
		public override void Execute()
		{
			// game services
			BindSignal<RefreshFromConfigSignal>();

			// general
			BindSignal<ShowMessageSignal>();

			// game controll
			BindSignal<StartGameSignal>();
			// The game-control group spans the play lifecycle from start through pause, resume and
			// restart to removal, so every context that injects these signals shares one instance
			// of each.
			BindSignal<GameStartedSignal>();
			BindSignal<ResumeGameSignal>();
			BindSignal<PostResumeGameSignal>();
			BindSignal<ResumeGameSafelySignal>();
			BindSignal<CancelGameSignal>();
			BindSignal<PauseGameSignal>();
			BindSignal<RestartLevelSignal>();
			BindSignal<RemoveGameSignal>();

			// mission
			BindSignal<MissionStageCleanSignal>();
			BindSignal<PuzzleMissionDoneSignal>();
			BindSignal<MissionDoneSignal>();
			BindSignal<PayCheckMissionDoneSignal>();
			BindSignal<TotalCollectMissionDoneSignal>();
			BindSignal<RankBannerSetSignal>();

			BindSignal<BoostInputSignal>();

			BindSignal<ShowCommonTutorialStepSignal>();
			BindSignal<HideCommonTutorialSignal>();
			BindSignal<CommonTutorialSignal>();

			BindSignal<GameLoadedSignal>();
			BindSignal<StartLastHurrahSignal>();
			BindSignal<TurnEndSignal>();

			BindSignal<HideHitMessageSignal>();

			BindSignal<HandleMatchEndSignal>();
			BindSignal<UITransitionSignal>();


			BindSignal<WorldMapDragSignal>();
			BindSignal<ForceWorldMapDragSignal>();
			BindSignal<UpdateWorldMapStartLevel>();
			BindSignal<ManagedViewEventSignal>();
			BindSignal<QuitGameSignal>();

			BindSignal<BuyExtraMovesOKSignal>();
			BindSignal<BuyClimberContinueOKSignal>();

			BindSignal<MovesUpdatedSignal>();
			BindSignal<ScoreAndObjectivesUpdatedSignal>();
			BindSignal<InitScoreAndObjectivesSignal>();
			BindSignal<InitUIAniScoreAndObjectivesSignal>();
			BindSignal<InitBoardFlyItemsSignal>();
			BindSignal<InitCompanionFlyHead>();
			BindSignal<SubtractLifeSignal>();
			BindSignal<AddMovesSignal>();
			BindSignal<ClearFinishedClimbersSignal>();

			BindSignal<RenameSignal>();
			BindSignal<SaveUserSignal>();

			// BindServices fetches FBLoginOKSignal from the binder and assigns it to
			// SbsCoreService, so that service dispatches this same singleton. This binding must
			// therefore exist before that command runs.
			BindSignal<FBLoginOKSignal>();

			BindSignal<TrackSignal>();
			BindSignal<TrackFunnelSignal>();
			BindSignal<TrackPuzzleSignal>();

			BindSignal<GameEndedSignal>();
			BindSignal<ComboSignal>();
			BindSignal<CurrentLevelIndexChangedSignal>();

			// editor
			BindSignal<ActivateEditorInputSignal>();
			BindSignal<GoBackToEditorSignal>();
			BindSignal<CalculateObjectiveHitpointsSignal>();
			BindSignal<ShowHintMessageSignal>();
			BindSignal<PlayOutMovesSignal>();
			BindSignal<UpdateBoostsUISignal>();
			BindSignal<ShowBoostBubbleSignal>();
			BindSignal<ShowBoostButtonDiscountSignal>();
			BindSignal<SetBackgroundColorSignal>();
			BindSignal<EditorModeChangedSignal>();
			BindSignal<UnlockEntrySignal>();
			BindSignal<RefreshMissionSignal>();
			BindSignal<RefreshActivityMissionNumSignal>();

			BindSignal<PlayUIAnimationSignal>();

			BindSignal<DelayScreenFlow>();

			BindSignal<CompanionSkilltInputSignal>();

			BindSignal<TrackBoostSignalCrossContex>();

			BindSignal<StartAppSignal>();
			BindSignal<SetCompanionCharacterAnimationSignal>();
			BindSignal<EscSignal>();

			BindSignal<JumpToLevelSignal>();
			BindSignal<AddMovesFlyUISignal>();
			BindSignal<InitBlockEdgeSignal>();
			BindSignal<AddBlockEdgeEditorSignal>();
			BindSignal<ElementBottleSettingsSignal>();
			BindSignal<WorldMapHideAvatarSignal>();
			BindSignal<WorldMapHideFriendAvatarSignal>();
		}

		private IInjectionBinding BindSignal<T>()
		{
			// ToSingleton followed by CrossContext puts one instance in the shared cross-context
			// binder. Without CrossContext, each signal would be confined to this context, and
			// dispatches would no longer reach listeners in other contexts.
			return injectionBinder.Bind<T>().ToSingleton().CrossContext();
		}
	}
}
