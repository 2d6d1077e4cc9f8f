/*
 * Maps each game signal type to the command or commands that run when it is dispatched, using the
 * StrangeIoC command binder. Execute calls the private group methods one after another, and each
 * group only registers bindings, so no game command runs here. Every binding ends in Pooled, so
 * the binder keeps command instances and reuses them rather than building a new one per dispatch.
 * A command should therefore not rely on field values left from an earlier run. Where a binding
 * lists two commands, both are started for a single dispatch, in the order they are listed. Other
 * commands reach these bindings by dispatching the injected signal, as InitAllBoardItems does with
 * AddNewItemStackSignal and RespawnMagnetsSignal.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	/*
	 *  All commands are registered here in the Game context
	 */
	public class BindGameCommands : Command
	{
		/// <summary>
		/// The groups only sort the registrations by area. No signal type is bound in more than one
		/// group and nothing is dispatched during Execute, so the order of these calls does not
		/// change which commands a later dispatch runs.
		/// </summary>
		public override void Execute()
		{
			BindGeneralCommands();

			BindInitItemCommands();
			BindPhaseCommands();
			BindBoardCommands();
			BindScoreCommands();
			BindFlowCommands();

			BindCompanionCommands();
			BindLastHurrahCommands();
			BindBoostCommands();

			BindPassiveSkillCommands();
		}

		void BindGeneralCommands()
		{
			Bind<MediateViewSignal>().To<MediateView>().Pooled();

			Bind<UnbindCrossContextSignal>().To<UnbindCrossContext>().Pooled();
			Bind<SerializeBoardSignal>().To<SerializeBoard>().Pooled();
			Bind<AdvanceTutorialSignal>().To<AdvanceTutorial>().Pooled();
			Bind<TutorialGemSwapSignal>().To<TutorialGemSwapHappend>().Pooled();

			// One dispatch of UpdateGameUISignal starts UpdateMovesUI and then
			// UpdateScoreAndObjectivesUI. Pooled applies to the whole binding, so both commands
			// are pooled. InitBoard also stores this signal in the passive skill data, so a
			// dispatch made through that reference runs the same two commands.
			Bind<UpdateGameUISignal>()
                .To<UpdateMovesUI>()
                .To<UpdateScoreAndObjectivesUI>()
                .Pooled();

			Bind<UpdateRoundStatsSignal>().To<UpdatedRoundStats>().Pooled();

		}

		void BindInitItemCommands()
		{
			Bind<AddTouchesSignal>().To<AddTouches>().Pooled();
			// InitBoard hands the InitItemSignal instance to the passive skill data, so a dispatch
			// made through that reference also runs InitItem.
			Bind<InitItemSignal>().To<InitItem>().Pooled();
			Bind<PrepareHintSignal>().To<PrepareHint>().Pooled();
			Bind<ResetHintSignal>().To<ResetHint>().Pooled();
			Bind<ResetItemSignal>().To<ResetItem>().Pooled();
		}

		void BindPhaseCommands()
		{
			Bind<EnterReceivingInputSignal>().To<EnterReceivingInput>().Pooled();
			Bind<EnterSwitcherSystemSignal>().To<EnterSwitcherSystem>().Pooled();
			Bind<UpdatePipeMoveSignal>().To<UpdatePipeMove>().Pooled();
			Bind<EnterRenderResultSignal>().To<EnterRenderResult>().Pooled();
			// Several signals here run a command whose name differs from the signal's, such as
			// TurnEndSignal running TurnEndCommand and EnterRenderDissolvingSignal running
			// EnterDissolving. Trace a signal by the type named in To.
			Bind<TurnEndSignal>().To<TurnEndCommand>().Pooled();
			Bind<EnterScoringSignal>().To<EnterScoring>().Pooled();
			Bind<EnterHandleItemsSignal>().To<EnterHandleItems>().Pooled();
			Bind<EnterRenderDissolvingSignal>().To<EnterDissolving>().Pooled();
			Bind<EnterCleanUpSignal>().To<EnterCleaningUp>().Pooled();
			Bind<EnterRenderRefillingSignal>().To<EnterRenderRefilling>().Pooled();
			Bind<EnterAutoMergeSignal>().To<EnterAutoMerge>().Pooled();
			Bind<CheckSwappingSignal>().To<CheckSwapping>().Pooled();

		}

		void BindBoardCommands()
		{
			Bind<HandleRefillingSignal>().To<HandleRefilling>().Pooled();
			// RefillDropItems is started before RefillTreasureDropItems on each dispatch.
			Bind<RefillDropItemsSignal>().To<RefillDropItems>().To<RefillTreasureDropItems>().Pooled();
			// InitAllBoardItems dispatches this signal once per board index, passing the index as
			// its argument.
			Bind<AddNewItemStackSignal>().To<AddNewItemStack>().Pooled();
			Bind<InitBoardItemStackSignal>().To<InitBoardItemStack>().Pooled();
			Bind<HandleTapInputSignal>().To<HandleTapInput>().Pooled();
			Bind<HandleDragInputSignal>().To<HandleDragInput>().Pooled();
			Bind<HandleEditorTapInputSignal>().To<HandleEditorTapInput>().Pooled();
			Bind<HandleEditorDragInputSignal>().To<HandleEditorDragInput>().Pooled();

			Bind<SetSelectionSignal>().To<SetSelection>().Pooled();

			Bind<MoveItemToSignal>().To<MoveItemTo>().Pooled();
			Bind<MoveItemToHalfReturnSignal>().To<MoveItemToHalfReturn>().Pooled();
			Bind<DelayMoveItemToSignal>().To<DelayMoveItemTo>().Pooled();

			Bind<FindCombosSignal>().To<FindCombos>().Pooled();
			Bind<FindPossibleMovesSignal>().To<FindPossibleMoves>().Pooled();
			Bind<CreatePossibleMovesSignal>().To<CreatePossibleMoves>().Pooled();
			Bind<ProcessCombosSignal>().To<ProcessCombos>().Pooled();
			Bind<FindAndDissolveCombosSignal>().To<FindAndDissolveCombos>().Pooled();
			Bind<HitNeighborsSignal>().To<HitNeighbors>().Pooled();
			Bind<HitAllLayersSignal>().To<HitAllLayers>().Pooled();
			Bind<HitItemSignal>().To<HitItem>().Pooled();
			Bind<HitCollateralSignal>().To<HitCollateral>().Pooled();
			Bind<HitBossSignal>().To<HitBoss>().Pooled();
			Bind<ActivateBossActionSignal>().To<ActivateBossAction>().Pooled();
			Bind<ActivateBossStunnedActionSignal>().To<ActivateBossStunnedAction>().Pooled();
			Bind<RemoveAndScoreItemSignal>().To<RemoveAndScoreItem>().Pooled();

			Bind<DissolveItemSignal>().To<DissolveItem>().Pooled();

			Bind<FindSolvableColorsSignal>().To<FindSolvableColors>().Pooled();

			Bind<FindActivatedSignal>().To<FindActivated>().Pooled();
			Bind<RevertSwappingSignal>().To<RevertSwapping>().Pooled();
			// CleanUpLeakedComponents is started right after RefillGem, for the same dispatch.
			Bind<RefillGemSignal>().To<RefillGem>().To<CleanUpLeakedComponents>().Pooled();
			Bind<PrepareNextMoveSignal>().To<PrepareNextMove>().Pooled();
			// InitBoard passes this signal's instance to the passive skill data, so a dispatch
			// made through that reference also runs PrepareMove.
			Bind<PrepareMoveSignal>().To<PrepareMove>().Pooled();

			Bind<StartNextSweepSignal>().To<StartNextSweep>().Pooled();
			Bind<SweepNextColorSignal>().To<SweepNextColor>().Pooled();


			Bind<HandleViralSpreadingSignal>().To<HandleViralSpreading>().Pooled();
			Bind<HandleSpiderSpreadingSignal>().To<HandleSpiderSpreading>().Pooled();
			Bind<HandleClimbingSignal>().To<HandleClimbing>().Pooled();
			Bind<HandleSpawnClimberSignal>().To<HandleSpawnClimber>().Pooled();

			Bind<CheckClimberColorsSignal>().To<CheckClimberColors>().Pooled();

			Bind<CheckCreatePossibleMovesSignal>().To<CheckCreatePossibleMoves>().Pooled();
			
			// The command bound here is HandleDroppable, not a type named after the signal.
			Bind<HandleDroppingSignal>().To<HandleDroppable>().Pooled();
			Bind<CheckForViralSpreadingSignal>().To<CheckForViralSpreading>().Pooled();
			// InitAllBoardItems dispatches this signal once, after it has dispatched an item stack
			// for every board index. The command that runs is ReactivateMagnets.
			Bind<RespawnMagnetsSignal>().To<ReactivateMagnets>().Pooled();
			Bind<SolveColorsSignal>().To<SolveColors>().Pooled();

			Bind<ShowLightningBoltEffectSignal>().To<ShowLightningBoltEffect>().Pooled();

			Bind<SpawnItemOnColorsSignal>().To<SpawnItemOnColors>().Pooled();
			Bind<MoveBossSignal>().To<MoveBoss>().Pooled();
			Bind<FindGemClustersSignal>().To<FindGemClusters>().Pooled();
			Bind<AdjustColorSpawningPercentagesSignal>().To<AdjustColorSpawningPercentages>().Pooled();

			Bind<HandleMagnetoAnimationDoneSignal>().To<HandleMagnetoAnimationDone>().Pooled();
			Bind<RotateCannonsSignal>().To<RotateCannons>().Pooled();

			Bind<HitWheelSignal>().To<HitWheel>().Pooled();
			Bind<SpawnItemSignal>().To<SpawnItem>().Pooled();
			Bind<CustomSpawnItemSignal>().To<CustomSpawnItem>().Pooled();
			Bind<ActivateElementBottlePopSignal>().To<ActivateElementBottlePop>().Pooled();
			Bind<ActivateCountDownAddMovesSignal>().To<ActivateCountDownAddMove>().Pooled();
			Bind<ActivateTwiceHitBoxSignal>().To<ActivateTwiceHitBox>().Pooled();
			Bind<ActivateElementBottleHitSignal>().To<ActivateElementBottleHit>().Pooled();
		}

		void BindScoreCommands()
		{
			Bind<ScoreComboSignal>().To<ScoreCombo>().Pooled();
			Bind<ScoreItemHitsSignal>().To<ScoreItemHits>().Pooled();
			Bind<CheckWinningConditionsSignal>().To<CheckWinningConditions>().Pooled();
			Bind<AddScoreTextsSignal>().To<AddScoreTexts>().Pooled();

		}

		void BindFlowCommands()
		{
			Bind<HandleEndOfMoveSignal>().To<HandleEndOfMove>().Pooled();
			Bind<HandleWinSignal>().To<HandleWin>().Pooled();
			Bind<HandleLossSignal>().To<HandleLoss>().Pooled();
			Bind<HandleLastHurrahFinishedSignal>().To<HandleLastHurrahFinished>().Pooled();
			Bind<InitInputSignal>().To<InitInput>().Pooled();
		}

		void BindCompanionCommands()
		{
			Bind<SetNewCompanionColorSignal>().To<SetNewCompanionColor>().Pooled();
			Bind<MarkCompanionTargetsSignal>().To<MarkCompanionTargets>().Pooled();
			Bind<ResetCompanionTargetsSignal>().To<ResetCompanionTargets>().Pooled();
		}

		void BindLastHurrahCommands()
		{
			Bind<HandleLastHurrahPhaseSignal>().To<HandleLastHurrahPhase>().Pooled();
			Bind<LastHurrahHandleItemPlacingSignal>().To<LastHurrahHandleItemPlacing>().Pooled();
		}

		void BindBoostCommands()
		{
			// Tile clear, item swap and companion type boosts each have Activate, Handle and
			// Accept bindings. Hailstorm has only Handle and Accept, and gem sort has only Handle.
			Bind<ActivateTileClearBoostSignal>().To<ActivateTileClearBoost>().Pooled();
			Bind<HandleTileClearBoostSignal>().To<HandleTileClearBoost>().Pooled();
			Bind<AcceptTileClearBoostSignal>().To<AcceptTileClearBoost>().Pooled();

			Bind<HandleHailstormBoostSignal>().To<HandleHailstormBoost>().Pooled();
			Bind<AcceptHailstormBoostSignal>().To<AcceptHailstormBoost>().Pooled();

			Bind<ActivateItemSwapBoostSignal>().To<ActivateItemSwapBoost>().Pooled();
			Bind<HandleItemSwapBoostSignal>().To<HandleItemSwapBoost>().Pooled();
			Bind<AcceptItemSwapBoostSignal>().To<AcceptItemSwapBoost>().Pooled();
			Bind<HandleGemSortBoostSignal>().To<HandleGemSortBoost>().Pooled();

			Bind<ActivateBoostWithoutInputSignal>().To<ActivateBoostWithoutInput>().Pooled();
			Bind<ResetBoostSelectionSignal>().To<ResetBoostSelection>().Pooled();

			Bind<ActivateBoostCompanionTypeSignal>().To<ActivateBoostCompanionType>().Pooled();
			Bind<HandleCompanionTypeBoostSignal>().To<HandleCompanionTypeBoost>().Pooled();
			Bind<AcceptCompanionTypeBoostSignal>().To<AcceptCompanionTypeBoost>().Pooled();
			Bind<BoostMarkCompanionTargetsSignal>().To<BoostMarkCompanionTargets>().Pooled();
			// Most signals from here to the Snake binding run one command named after the signal
			// with Companion appended. R, RS and S suffixes move to the end of the command name as
			// _R, _RS and _S. Some differ: BoostChangeColorSignal runs BoostColorChangerCompanion,
			// and BoostInstaBombSignal runs BoostActivateInstaBombCompanion.
			Bind<BoostActivateBombSignal>().To<BoostActivateBombCompanion>().Pooled();
			Bind<BoostActivateCannonRSignal>().To<BoostActivateCannonCompanion_R>().Pooled();
			Bind<BoostActivateCrossLineSignal>().To<BoostActivateCrossLineCompanion>().Pooled();
			Bind<BoostActivateDoubleBombSignal>().To<BoostActivateDoubleBombCompanion>().Pooled();
			Bind<BoostActivateForceBombSignal>().To<BoostActivateForceBombCompanion>().Pooled();
			Bind<BoostActivateForceRowBulletSignal>().To<BoostActivateForceRowBulletCompanion>().Pooled();
			Bind<BoostActivateLineSignal>().To<BoostActivateLineCompanion>().Pooled();
			Bind<BoostReplaceBombSignal>().To<BoostReplaceBombCompanion>().Pooled();
			Bind<BoostReplaceBombRSSignal>().To<BoostReplaceBombCompanion_RS>().Pooled();
			Bind<BoostReplaceClimberSignal>().To<BoostReplaceClimberCompanion>().Pooled();
			Bind<BoostReplaceCrossLineSignal>().To<BoostReplaceCrossLineCompanion>().Pooled();
			Bind<BoostReplaceDoubleBombSignal>().To<BoostReplaceDoubleBombCompanion>().Pooled();
			Bind<BoostReplaceLineSignal>().To<BoostReplaceLineCompanion>().Pooled();
			Bind<BoostReplaceLineRSSignal>().To<BoostReplaceLineCompanion_RS>().Pooled();
			Bind<BoostReplaceLineSSignal>().To<BoostReplaceLineCompanion_S>().Pooled();
			Bind<BoostReplaceRainBombSignal>().To<BoostReplaceRainBombCompanion>().Pooled();
			Bind<BoostReplaceRainBombRSignal>().To<BoostReplaceRainBombCompanion_R>().Pooled();
			Bind<BoostReplaceTriLineSignal>().To<BoostReplaceTriLineCompanion>().Pooled();
			Bind<BoostDissolveDirtSignal>().To<BoostDissolveDirtCompanion>().Pooled();
			Bind<BoostDissolveViralSignal>().To<BoostDissolveViralCompanion>().Pooled();
			Bind<BoostActivateCannonSignal>().To<BoostActivateCannonCompanion>().Pooled();

			Bind<BoostActivateAllBombSignal>().To<BoostActivateAllBobmCompanion>().Pooled();
			Bind<BoostDissolveCageSignal>().To<BoostDissolveCageCompanion>().Pooled();
			Bind<BoostChangeAllColorSignal>().To<BoostChangeAllColorCompanion>().Pooled();
			Bind<BoostChangeColorSignal>().To<BoostColorChangerCompanion>().Pooled();
			Bind<BoostInstaBombSignal>().To<BoostActivateInstaBombCompanion>().Pooled();
			Bind<BoostActivateBombClassicSignal>().To<BoostActivateBombClassicCompanion>().Pooled();
			Bind<BoostActivateStarDroidSignal>().To<BoostActivateStarDroidCompanion>().Pooled();
			Bind<BoostActivateColorCollectSignal>().To<BoostActivateColorCollectCompanion>().Pooled();
			Bind<BoostActivateMagnetoSignal>().To<BoostActivateMagnetoCompanion>().Pooled();
			Bind<BoostActivateColumnBursterSignal>().To<BoostActivateColumnBursterCompanion>().Pooled();
			Bind<BoostActivateRowBursterSignal>().To<BoostActivateRowBursterCompanion>().Pooled();
			Bind<BoostActivateColorLimiterSignal>().To<BoostActivateColorLimiterCompanion>().Pooled();
			Bind<BoostActivateMatchoSignal>().To<BoostActivateMatchoCompanion>().Pooled();
			Bind<BoostActivateSnakeSignal>().To<BoostActivateSnakeCompanion>().Pooled();

			// The post-swap signal runs BoostPostSwapBombCompanion, and the charge signal runs
			// BoostActivateCompanionCharge.
			Bind<BoostPostSwapCompanionSignal>().To<BoostPostSwapBombCompanion>().Pooled();
			Bind<BoostCompanionChargeSignal>().To<BoostActivateCompanionCharge>().Pooled();
		}

		void BindPassiveSkillCommands()
		{
			Bind<PassiveSkillModifyItemSignal>().To<PassiveSkillModifyItem>().Pooled();
		}

		/// <summary>
		/// Wraps commandBinder.Bind so that each registration above reads as Bind&lt;Signal&gt;().
		/// The binding is returned so that To and Pooled can be chained onto it.
		/// </summary>
		private ICommandBinding Bind<T>()
		{
			return commandBinder.Bind<T>();
		}
	}
}
