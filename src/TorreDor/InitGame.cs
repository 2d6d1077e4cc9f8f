/*
 * Sets up a game session when the command runs. It hooks the frame update to the tick service,
 * marks the game loaded, sets up passive skills and views, and then dispatches signals in a fixed
 * order. Objective hitpoints are computed through a signal that writes into a shared ReturnValue,
 * and that value is stored on the round. The board's first boss pivot item and the matching boss
 * config are then recorded. Block edges are set up last.
 */
using UnityEngine;
using strange.extensions.command.impl;
using TorreDor;
using Alsanor.Strange.Mediators;
using Entitas;

namespace TorreDor
{
    public class InitGame : Command
    {
        [Inject]
        public IContextView view { get; set; }

        [Inject]
        public MediateViewSignal mediateView { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public AddTouchesSignal addTouches { get; set; }

        [Inject]
        public CheckForViralSpreadingSignal checkForViralSpreading { get; set; }

        [Inject]
        public ITutorial tutorial { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public GameLoadedSignal gameLoaded { get; set; }

        [Inject]
        public CalculateObjectiveHitpointsSignal calculateObjectiveHitpoints { get; set; }

        [Inject]
        public IBoss boss { get; set; }

        [Inject]
        public IGameConfig gameConfig { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IGame game { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

        [Inject]
        public ITickService tickService { get; set; }

        [Inject]
        public IGameFrameUpdate gameFrameUpdate { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public InitGameViews initGameViews { get; set; }

        [Inject]
        public InitBlockEdgeSignal initBlockEdge { get; set; }

        #region private functions

        private void InitGameFrameUpdate()
        {
            // The phases and command queue are fetched again from the injection binder each time
            // this runs, not held as injected properties of this command.
            gameFrameUpdate.phases = null;
            gameFrameUpdate.phases = injectionBinder.GetInstance<IGamePhases>();

            gameFrameUpdate.commandQueue = null;
            gameFrameUpdate.commandQueue = injectionBinder.GetInstance<ICommandQueue>();

            // Removing the handler before adding it keeps a single subscription when this command
            // runs more than once; otherwise the update would fire twice per frame.
            tickService.onFrameUpdate -= gameFrameUpdate.OnGameFrameUpdate;
            tickService.onFrameUpdate += gameFrameUpdate.OnGameFrameUpdate;
        }

        private void InitGameView()
        {
            // The isGameInit flag limits mediation of the root context view to the first run.
            // Later runs only dispatch initGameViews.
            if (!uiState.gameState.isGameInit)
            {
                mediateView.Dispatch(view);
                uiState.gameState.isGameInit = true;
            }

            initGameViews.Dispatch();
        }

        #endregion

        public override void Execute()
        {
            InitGameFrameUpdate();

            game.loaded = true;

            passiveSkillDataPerRound_Game.InitPassiveSkills();

            InitGameView();

            addTouches.Dispatch();
            checkForViralSpreading.Dispatch();
            tutorial.Reset();
            roundStats.Reset();
            // ReturnValue serves as an out parameter: the handler for calculateObjectiveHitpoints
            // writes into value, and the next statement reads it as the round's starting objective
            // hitpoints.
            var calculatedObjectiveHitpoints = new ReturnValue<int>();
            calculateObjectiveHitpoints.Dispatch(calculatedObjectiveHitpoints);

            round.initialObjectiveHitpoints = calculatedObjectiveHitpoints.value;

            // The initial board render phase is entered before gameLoaded and the UI update are
            // dispatched.
            phases.Enter(PhaseType.RenderInitialBoard);
            gameLoaded.Dispatch();

            updateGameUI.Dispatch();

            // The boss is the first item on the Items layer that has a BossPivot component. Its
            // config data is looked up by the level's boss name.
            boss.currentBoss = board.FindFirstItemWithComponent(LayerId.Items, CId.BossPivot);
            boss.currentBossData = gameConfig.GetBoss(level.bossName);

            initBlockEdge.Dispatch();
        }
    }
}
