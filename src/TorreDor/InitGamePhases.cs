/*
 * Registers every phase of the game loop with the systems it runs and the signal it sends when
 * they are done (Hex4Phase.onFinish: a phase finishes once all its systems' collections are empty;
 * a phase without a signal waits for input or for a command to enter the next phase). Phases
 * called Render* and the input phases run the rendering systems, which play the item events on
 * the views and wait for their animations; the other phases only change the board, so the events
 * and delays they add are played together by the render phase after them.
 *
 * A move: ReceivingInput -> (swap) RenderSnappingIn -> CheckSwapping -> (no combo) RenderSnappingBack
 * -> ReceivingInput, or (combo) HandleItems -> Scoring -> RenderDissolving -> CleaningUp ->
 * HandleRefilling -> AdjustRefilledColors -> RenderRefilling -> EnterAutoMerge -> AutoMerge ->
 * HandleRefilling again until nothing falls, then FindAndDissolveCombos: the next cascade goes
 * back to HandleItems, the end of the move to HandleEndOfMove -> PrepareNextMove -> TurnEndActions
 * -> ReceivingInput (or Winning / Losing). Spreading, boss and bottle actions render and go back
 * to PrepareNextMove; boosts and companion skills render and go on with HandleItems; the last
 * hurrah loops through its own phases and HandleLastHurrahPhase.
 * The context lives on between rounds, so the phases are cleared and made anew with new systems.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class InitGamePhases : Command
    {
        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public CheckSwappingSignal checkSwapping { get; set; }

        [Inject]
        public EnterReceivingInputSignal enterReceivingInput { get; set; }

        [Inject]
        public EnterHandleItemsSignal enterHandleItems { get; set; }

        [Inject]
        public EnterScoringSignal enterScoring { get; set; }

        [Inject]
        public EnterRenderDissolvingSignal enterRenderDissolving { get; set; }

        [Inject]
        public EnterCleanUpSignal enterCleanUp { get; set; }

        [Inject]
        public HandleRefillingSignal handleRefilling { get; set; }

        [Inject]
        public EnterRenderRefillingSignal enterRenderRefilling { get; set; }

        [Inject]
        public EnterAutoMergeSignal enterAutoMerge { get; set; }

        [Inject]
        public EnterRenderResultSignal enterRenderResult { get; set; }

        [Inject]
        public PrepareNextMoveSignal prepareNextMove { get; set; }

        [Inject]
        public HandleMagnetoAnimationDoneSignal handleMagnetoAnimationDone { get; set; }

        [Inject]
        public LastHurrahHandleItemPlacingSignal lastHurrahHandleItemPlacing { get; set; }

        [Inject]
        public HandleLastHurrahPhaseSignal handleLastHurrahPhase { get; set; }

        private readonly HashSet<PhaseType> _registered = new HashSet<PhaseType>();

        public override void Execute()
        {
            phases.Clear();
            _registered.Clear();

            // Shows the board's changes: new views, colours, layers, opacity, moves, item events and
            // sounds, then waits for the delays the views report.
            var renderLayers = new RenderLayersSystem
            {
                cid = CId.BoardItemLayer,
                typeIds = new[] { CId.ViewComponent, CId.BoardItemLayer, CId.UpdateLayer }
            };
            injectionBinder.injector.Inject(renderLayers);
            var delayedAddItemView = Create<DelayedAddItemViewSystem>();
            var updatePosition = Create<UpdatePositionSystem>();
            var renderPosition = Create<RenderPositionSystem>();
            IHex4System[] render =
            {
                Create<AddItemViewSystem>(),
                delayedAddItemView,
                Create<UpdateViewColorSystem>(),
                renderLayers,
                Create<RenderOpacitySystem>(),
                Create<MoveSystem>(),
                updatePosition,
                renderPosition,
                Create<RenderItemEventsSystem>(),
                Create<PlaySoundSystem>(),
                Create<DelayingFinishingPhaseSystem>()
            };

            // Resolves activated items and hits: triggered items activate, specials shoot and
            // explode, damage is resolved (magnets, viruses and locks before the hitpoints), and
            // the removed items count for the objectives and charge the companion.
            var registerObjectives = Create<RegisterObjectivesSystem>();
            var chargingCompanion = Create<ChargingCompanionSystem>();
            IHex4System[] handle =
            {
                Create<ActivateTriggeredSystem>(),
                Create<BulletShootingSystem>(),
                Create<BombShootingSystem>(),
                Create<CrossShootingSystem>(),
                Create<StarShootingSystem>(),
                Create<CannonShootingSystem>(),
                Create<ColorShootingSystem>(),
                Create<ColorExplodingSystem>(),
                Create<ColorSolvingSystem>(),
                Create<ColorSweepingSystem>(),
                Create<ExplodingSystem>(),
                Create<DeactivateMagnetSystem>(),
                Create<StopViralSpreadingSystem>(),
                Create<ResolveLockDamageSystem>(),
                Create<ResolveBossDamageSystem>(),
                Create<RemoveDeadBossSystem>(),
                Create<ResolveDamageSystem>(),
                registerObjectives,
                chargingCompanion
            };

            var scoreItems = Create<ScoreItemSystem>();
            var removeItems = Create<RemoveItemSystem>();
            var removeBaseDelays = Create<RemoveItemEventsBaseDelaySystem>();
            var reverseSkillSpawn = Create<ReverseSkillSpawnSystem>();

            // Before the game starts; StartGame enters ReceivingInput.
            Add(PhaseType.RenderInitialBoard, null, Group(Create<UpdatePipeDataSystem>(), reverseSkillSpawn), render);

            // Waiting for the player; HandleTapInput, HandleDragInput, the companion and the boosts
            // enter the next phase.
            Add(PhaseType.ReceivingInput, null, render);
            Add(PhaseType.ActivatingCompanion, null, render);
            Add(PhaseType.ActivatingBoost, null, render);
            // The level editor's input phase (ActivateEditorInput): HandleEditorTapInput places the brush.
            Add(PhaseType.Running, null, render);

            // The swap.
            Add(PhaseType.RenderSnappingIn, checkSwapping, render);
            Add(PhaseType.RenderSnappingBack, enterReceivingInput, render);

            // Resolving a move, one cascade at a time.
            Add(PhaseType.HandleItems, enterScoring, Group(Create<RotateSystem>(), reverseSkillSpawn), handle);
            Add(PhaseType.Scoring, enterRenderDissolving, Group(scoreItems));
            Add(PhaseType.RenderDissolving, enterCleanUp, render);
            Add(PhaseType.CleaningUp, handleRefilling, Group(Create<CreateSuperGemsSystem>(), registerObjectives,
                chargingCompanion, removeItems, removeBaseDelays));
            Add(PhaseType.AdjustRefilledColors, enterRenderRefilling, Group(Create<AdjustRefilledColorsSystem>()));
            Add(PhaseType.RenderRefilling, enterAutoMerge, Group(Create<ConverterSystem>()), render);
            Add(PhaseType.AutoMerge, handleRefilling, Group(Create<DelayedMergingSystem>()), render);

            // Between moves.
            Add(PhaseType.TurnEndActions, enterReceivingInput, Group(Create<WaitForEndTurnToReplaceSystem>()));
            Add(PhaseType.RenderResultingBoard, prepareNextMove, render);
            Add(PhaseType.BossAction, prepareNextMove, render);
            Add(PhaseType.ElementBottlePop, prepareNextMove, render);
            // The spider's views are handed over before RenderResultingBoard plays their events.
            Add(PhaseType.RenderSpiderViews, enterRenderResult, Group(delayedAddItemView, updatePosition,
                renderPosition, Create<HandOverViewsSystem>()));

            // Boosts and companion skills.
            Add(PhaseType.RenderBoostAnimation, enterHandleItems, render);
            Add(PhaseType.RenderMagneto, handleMagnetoAnimationDone, render);

            // The end of the round; the screens go on from here (StartLastHurrahSignal, AddMoves, ...).
            Add(PhaseType.Winning, null, render);
            Add(PhaseType.Losing, null, render);
            Add(PhaseType.Pausing, null);

            // The last hurrah: bombs are placed for the moves left, then set off, scored, shown and
            // cleaned up, HandleLastHurrahPhase choosing each next step.
            Add(PhaseType.LastHurrahRenderItemPlacing, lastHurrahHandleItemPlacing, render);
            Add(PhaseType.LastHurrahHandleItems, handleLastHurrahPhase, handle);
            Add(PhaseType.LastHurrahScoring, handleLastHurrahPhase, Group(scoreItems));
            Add(PhaseType.LastHurrahRenderFireworks, handleLastHurrahPhase, render);
            Add(PhaseType.LastHurrahCleanUp, handleLastHurrahPhase, Group(registerObjectives, removeItems, removeBaseDelays));

            // None (the phase before the first Enter, which GamePhases stops on entering) and the
            // phases no command enters do nothing.
            foreach (PhaseType type in Enum.GetValues(typeof(PhaseType)))
            {
                if (!_registered.Contains(type))
                {
                    Add(type, null);
                }
            }
        }

        private void Add(PhaseType type, Signal onFinish, params IHex4System[][] systemGroups)
        {
            var phase = new Hex4Phase { onFinish = onFinish };
            foreach (IHex4System[] systems in systemGroups)
            {
                foreach (IHex4System system in systems)
                {
                    phase.Add(system);
                }
            }
            phases.Add(type, phase);
            _registered.Add(type);
        }

        private static IHex4System[] Group(params IHex4System[] systems)
        {
            return systems;
        }

        private T Create<T>() where T : IHex4System, new()
        {
            var system = new T();
            injectionBinder.injector.Inject(system);
            return system;
        }
    }
}
