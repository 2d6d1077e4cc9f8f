/*
 * Decides whether the round is won and records its progress. Score, move, type, skill and color
 * conditions each add to a required total and a collected total. Type, skill and color conditions
 * go through CheckAmount, which sets the fulfilled or failed flag. The ratio of the totals becomes
 * round.progress, both totals go to roundStats, and gameWon is true only if some condition was met
 * and none failed.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;
using System;

namespace TorreDor
{
    public class CheckWinningConditions : Command
    {
        [Inject]
        public ReturnValue<bool> gameWon { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IScore score { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public CalculateObjectiveHitpointsSignal calculateObjectiveHitpoints { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        /// <summary>
        /// Both flags are cleared at the start of Execute, so only conditions checked in the
        /// current call count.
        /// </summary>
        private bool _conditionFullfilled;
        private bool _conditionFailed;

        public override void Execute()
        {
            _conditionFullfilled = false;
            _conditionFailed = false;
            int require = 0;
            int collected = 0;

            if (level.minScoreWinningCondition > 0)
            {
                require += level.minScoreWinningCondition;
                collected += score.amount;
                bool scoreSuccess = score.amount >= level.minScoreWinningCondition;
                // moveSuccess is true while the level has a move limit and moves remain. The score
                // condition alone wins only once no moves remain or the level sets no limit.
                bool moveSuccess = level.maxMoves > 0 && round.moves < round.maxMoves;
                if (scoreSuccess && !moveSuccess) _conditionFullfilled = true;
            }

            if (level.movesOver)
            {
                // Plain assignment here replaces any score totals already added, so a moves-over
                // level reports progress as moves made against maxMoves.
                require = level.maxMoves;
                collected = round.moves;
                if (collected >= require) _conditionFullfilled = true;
            }

            if (level.typeWinningConditions.Count > 0)
            {
                int requireObjectiveType = 0;
                int collectedObjectiveType = 0;

                foreach (KeyValuePair<ItemTypeId, int> condition in level.typeWinningConditions)
                {
                    int amountCollected = objectives.GetTypeCount(condition.Key);
                    // The required count includes the round's extra amount for this type, but the
                    // progress totals below add only condition.Value.
                    int amountRequired = condition.Value + round.GetExtraWinningCondition(condition.Key);
                    Log.Info(condition.Key + " : " + amountCollected + " / " + amountRequired);
                    CheckAmount(amountRequired, amountCollected);

                    requireObjectiveType += condition.Value;
                    collectedObjectiveType += amountCollected;
                }

                // When the round started with objective hitpoints, progress is counted as
                // hitpoints removed instead of items collected. For example, 30 initial and 12
                // remaining add 30 to require and 18 to collected.
                if (round.initialObjectiveHitpoints > 0)
                {
                    var objHitpointsValue = new ReturnValue<int>();
                    calculateObjectiveHitpoints.Dispatch(objHitpointsValue);
                    round.objectiveHitpoints = objHitpointsValue.value;

                    require += round.initialObjectiveHitpoints;
                    collected += round.initialObjectiveHitpoints - round.objectiveHitpoints;
                }
                else
                {
                    require += requireObjectiveType;
                    collected += collectedObjectiveType;
                }
            }

            if (level.skillWinningConditions.Count > 0)
            {
                int amountCollected = 0;
                int amountRequired = 0;
                foreach (var condition in level.skillWinningConditions)
                {
                    amountCollected = objectives.GetSkillCount(condition.Key);
                    amountRequired = condition.Value;
                    CheckAmount(amountRequired, amountCollected);

                    require += amountRequired;
                    collected += amountCollected;
                }
            }

            foreach (ColorWinningCondition condition in level.colorWinningConditions)
            {
                int amountCollected = 0;
                string allcolors = "";
                foreach (ColorId color in condition.colors)
                {
                    amountCollected += objectives.GetColorCount(color);
                    allcolors += color + " ";
                }

                Log.Info(allcolors + " : " + amountCollected + " / " + condition.amount);
                CheckAmount(condition.amount, amountCollected);
                require += condition.amount;
                // Collected is capped at the required amount, so one color goal cannot push
                // progress past its share.
                collected += Math.Min(amountCollected, condition.amount);
            }

            // For example, 30 collected against 40 required gives a progress of 0.75.
            round.progress = collected / (float) require;
            Log.Info("ROUND PROGRESS : " + collected + " / " + require + " [" + level.name + "]");

            roundStats.objectiveItemsRequired = require;
            roundStats.objectiveItemsCollected = collected;
            gameWon.value = _conditionFullfilled && !_conditionFailed;
        }

        /// <summary>
        /// Each call sets exactly one flag. One failed condition therefore blocks the win for this
        /// call, however many others are met.
        /// </summary>
        public void CheckAmount(int amountRequired, int amountCollected)
        {
            if (amountCollected >= amountRequired)
            {
                _conditionFullfilled = true;
            }
            else
            {
                _conditionFailed = true;
            }
        }
    }
}
