/*
 * Shows, hides and positions the hint arrow of an IArrowView whenever the game UI updates, a
 * tutorial step is shown or the tutorial is hidden. OnRegister subscribes to those three signals,
 * and OnRemove unsubscribes the same three so no listener outlives the mediator. Every trigger
 * ends in UpdateArrow. It reads the current tutorial step, companion state, game phase, round
 * stats and settings, then makes exactly one view.Set call.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class ArrowMediator : Mediator<IArrowView>
    {
        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public ShowTutorialStepSignal showTutorialStep { get; set; }

        [Inject]
        public HideTutorialSignal hideTutorial { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

        [Inject]
        public IGamePhases gamePhases { get; set; }

        [Inject]
        public ITutorial tutorial { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        public override void OnRegister()
        {
            updateGameUI.AddListener(UpdateArrow);
            showTutorialStep.AddListener(UpdateTutorialArrow);
            hideTutorial.AddListener(UpdateArrow);
            base.OnRegister();
        }

        public override void OnRemove()
        {
            updateGameUI.RemoveListener(UpdateArrow);
            showTutorialStep.RemoveListener(UpdateTutorialArrow);
            hideTutorial.RemoveListener(UpdateArrow);
            base.OnRemove();
        }

        /// <summary>
        /// The tutorial data payload is ignored, and the arrow is recomputed from the injected
        /// services as for the other two signals.
        /// </summary>
        private void UpdateTutorialArrow(TutorialViewData data)
        {
            UpdateArrow();
        }

        private void UpdateArrow()
        {
            TutorialStep tutorialStep = tutorial.GetCurrentStep();

            bool showTutorialArrow = tutorialStep != null && tutorialStep.showArrow;
            // The companion arrow needs all three conditions: companion Ready, phase
            // ReceivingInput, and charged moves at or above the setting. For example, with
            // companionReminderArrowMovesAmount of 3, two charged moves show nothing.
            bool showCompanionArrow = companion.state == CompanionState.Ready
                && gamePhases.currentType == PhaseType.ReceivingInput && (
                roundStats.movesCompanionCharged >= settings.companionReminderArrowMovesAmount);
            // A tutorial arrow wins over the companion arrow, and if neither applies the arrow is
            // hidden with position None.
            if (showTutorialArrow)
            {
                view.Set(true, tutorialStep.arrowPosition);
            }
            else if (showCompanionArrow)
            {
                view.Set(true, ArrowPostion.Companion);
            }
            else
            {
                view.Set(false, ArrowPostion.None);
            }
        }
    }
}
