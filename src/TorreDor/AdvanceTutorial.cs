/*
 * Runs after a move to record tutorial funnel tracking and, when a tutorial is active, moves to
 * its next step. For each step it shows the step view, turns hints on or off, charges the
 * companion and may swap its color. It then rebuilds the Tutorial layer from the step's per-cell
 * types. When no step follows, it hides the tutorial, shows the boosts bar, turns hints back on
 * and clears the Tutorial layer.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;
using Alsanor.Utils.Math;

namespace TorreDor
{
    public class AdvanceTutorial : Command
    {
        [Inject]
        public ITutorial tutorial { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IEntityCache repo { get; set; }

        [Inject]
        public ResetItemSignal resetItem { get; set; }

        [Inject]
        public ShowTutorialStepSignal showTutorialStep { get; set; }

        [Inject]
        public HideTutorialSignal hideTutorial { get; set; }

        [Inject]
        public ResetHintSignal resetHint { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

        [Inject]
        public ShowBoostsBarSignal showBoostBar { get; set; }

        public override void Execute()
        {
            // Tracking runs before the guard, so funnel events are sent even for levels with no
            // tutorial steps or an inactive tutorial.
            TrackProgress();

            if (!tutorial.hasSteps || !tutorial.isActive) return;
            InitNextStep();
        }

        private void TrackProgress()
        {
            if (levelList.currentLevelIndex <= TrackingConstants.TRACKING_FUNNEL_LEVEL_MAX)
            {
                if (tutorial.hasSteps && !tutorial.IsTutorialEnd())
                {
                    TutorialStep currentStep = tutorial.GetCurrentStep();
                    // Each tracked step stores the current move count, so after the tutorial ends,
                    // moves minus currentMoveNum counts the moves made since the last step.
                    tutorial.currentMoveNum = round.moves;
                    if (currentStep != null && currentStep.trackId > 0)
                    {
                        trackFunnel.Dispatch(currentStep.trackId, currentStep.trackName);
                    }
                }
                else if (tutorial.hasSteps && tutorial.IsTutorialEnd())
                {
                    if (round.moves - tutorial.currentMoveNum == 1)
                    {
                        int levelNum = levelList.currentLevelIndex + 1;
                        // For level index 4 the level number is 5, giving id 521 for the first
                        // move after the tutorial and 522 for the second.
                        int firstMoveTrackId = levelNum * 100 + 21;
                        string firstMoveTrackName = "first move after tutorial of level " + levelNum;
                        trackFunnel.Dispatch(firstMoveTrackId, firstMoveTrackName);
                    }
                    if (round.moves - tutorial.currentMoveNum == 2)
                    {
                        int levelNum = levelList.currentLevelIndex + 1;
                        int secondMoveTrackId = levelNum * 100 + 22;
                        string secondMoveTrackName = "second move after tutorial of level " + levelNum;
                        trackFunnel.Dispatch(secondMoveTrackId, secondMoveTrackName);
                    }
                }
                else
                {
                    // Levels with no tutorial steps send the same first- and second-move ids,
                    // counted from the start of the round.
                    if (!tutorial.hasSteps && round.moves == 1)
                    {
                        int levelNum = levelList.currentLevelIndex + 1;
                        int firstMoveTrackId = levelNum * 100 + 21;
                        string firstMoveTrackName = "first move after tutorial of level " + levelNum;
                        trackFunnel.Dispatch(firstMoveTrackId, firstMoveTrackName);
                    }
                    if (!tutorial.hasSteps && round.moves == 2)
                    {
                        int levelNum = levelList.currentLevelIndex + 1;
                        int secondMoveTrackId = levelNum * 100 + 22;
                        string secondMoveTrackName = "second move after tutorial of level " + levelNum;
                        trackFunnel.Dispatch(secondMoveTrackId, secondMoveTrackName);
                    }
                }
            }
        }

        private void InitNextStep()
        {
            // The step is advanced before it is read, so GetCurrentStep returns the step that
            // follows; null means the tutorial has no steps left.
            tutorial.IncrementStep();
            TutorialStep nextStep = tutorial.GetCurrentStep();

            if (nextStep != null)
            {
                Log.Info("TUTORIAL : INITIALIZING NEXT STEP");

                nextStep.Reset();
                TutorialViewData data = new TutorialViewData
                {
                    text = nextStep.textKey,
                    helpingHand = ToScreenPositions(nextStep.helpingHand),
                    position = nextStep.companionPosition,
                    characterState = nextStep.characterState
                };

                showTutorialStep.Dispatch(data);

                bool allowHint = true;
                // A step that has helping-hand positions clears any shown hint and keeps hints off
                // while the step lasts.
                if (nextStep.helpingHand.Count > 0)
                {
                    resetHint.Dispatch();
                    allowHint = false;
                }

                round.showHint = allowHint;

                // Charge levels are fractions of requiredCharge. For example, a step charge of
                // 0.75 against a current 0.25 gives a delta of 0.5, and with requiredCharge 200 it
                // charges 100 and sets Charging. A delta of 1 or more sets FullyCharged, and a
                // delta of zero or less leaves the companion as it is.
                var chargeDelta = nextStep.companionCharge - companion.chargeLevel;
                if (chargeDelta > 0)
                {
                    int amount = Mathf.FloorToInt(companion.requiredCharge * chargeDelta);
                    companion.state = chargeDelta < 1 ? CompanionState.Charging : CompanionState.FullyCharged;
                    companion.Charge(amount);
                }

                if (nextStep.companionSwapColor >= 0)
                {
                    // The color number is turned into a ColorId by parsing its text form; negative
                    // values keep the current color.
                    companion.currentColor = EnumUtils.ParseEnum<ColorId>(nextStep.companionSwapColor.ToString());
                }

                showBoostBar.Dispatch(nextStep.showBoostBar);
            }
            else
            {
                hideTutorial.Dispatch();
                showBoostBar.Dispatch(true);
                round.showHint = true;
            }

            // Runs in both branches: a step rebuilds the overlay and a null step clears it.
            InitializeOverlayItems(nextStep);
        }

        private void InitializeOverlayItems(TutorialStep step)
        {
            // Every board index is visited, so the overlay covers the whole board for each step.
            for (int index = 0; index < board.count; index++)
            {
                Entitas.Entity tutorialItem = board.GetItemAt(LayerId.Tutorial, index);
                if (step != null)
                {
                    SetTutorialItem(index, step, tutorialItem);
                }
                else if (tutorialItem != null)
                {
                    RemoveTutorialItem(index, tutorialItem);
                }
            }
        }

        private void SetTutorialItem(int index, TutorialStep step, Entitas.Entity item)
        {
            // Indices with no tutorial entity yet get a new one, so every index holds an overlay
            // item while a step is active.
            if (item == null)
            {
                item = repo.CreateEntity();
                board.SetItemAt(LayerId.Tutorial, item, index, false);
            }

            bool visible = !board.IsInvisible(index);
            int px = board.GetGridX(index);
            // The scroll offset is added to the row, so the step's type lookup uses a row that
            // moves with board.scrollOffset rather than the plain grid row. Invisible cells always
            // get the type "-".
            int py = board.GetGridY(index) + board.scrollOffset;
            string type = !visible ? "-" : step.GetItemType(px, py);

            itemFactory.InitTutorial(item, type, index);
        }

        private void RemoveTutorialItem(int index, Entitas.Entity item)
        {
            // The reset signal receives the entity before the board drops it from the Tutorial
            // layer.
            resetItem.Dispatch(item);
            board.RemoveItem(LayerId.Tutorial, index);
        }

        /// <summary>
        /// Converts grid cells to screen coordinates for the helping hand. The y conversion also
        /// takes the column, so a cell's screen y can depend on its x.
        /// </summary>
        private IList<Vector2F> ToScreenPositions(IList<Vector2<int>> helpingHand)
        {
            List<Vector2F> screenPositions = new List<Vector2F>();
            for (int i = 0, iLen = helpingHand.Count; i < iLen; i++)
            {
                Vector2<int> pos = helpingHand[i];
                Vector2F next = new Vector2F
                {
                    x = board.GetScreenX(pos.x),
                    y = board.GetScreenY(pos.y, pos.x)
                };
                screenPositions.Add(next);
            }
            return screenPositions;
        }
    }
}
