/*
 * Builds a level's objectives by appending ObjectiveProgress entries to an injected list and
 * writing a localized description into an injected return value. The description follows a
 * priority: minimum score, then moves-over, then the first type condition, then colour conditions.
 * Type and colour conditions are added as entries afterwards, whichever branch chose the
 * description. LocalizationUtil maps an item type to the text key for that description.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;

namespace TorreDor{
    public class LevelToObjectives:Command{

        [Inject]
        public ILevel level {get;set;}

        [Inject]
        public IList<ObjectiveProgress> objectiveProgressList {get;set;}

        [Inject]
        public ReturnValue<string> objectiveDescription {get;set;}

        [Inject]
        public ILocalizationService localizationService {get;set;}

        [Inject]
        public IColors colors {get;set;}

        [Inject]
        public IGameConfig gameConfig {get;set;}

        public override void Execute()
        {
            // A score goal takes the description over every other condition; its entry is tagged
            // "score" and targets the minimum score.
            if (level.minScoreWinningCondition > 0)
            {
                objectiveDescription.value = localizationService.GetText("objective_score", level.minScoreWinningCondition);
                var objectiveProgress = new ObjectiveProgress(0, level.minScoreWinningCondition);
                objectiveProgress.objectives.Add("score");
                objectiveProgress.displayText = level.minScoreWinningCondition.ToString();

                objectiveProgressList.Add(objectiveProgress);
            }
            else if (level.movesOver)
            {
                objectiveDescription.value = localizationService.GetText("objective_moves_over", level.maxMoves);
                var objectiveProgress = new ObjectiveProgress(0, level.maxMoves);
                objectiveProgress.objectives.Add("movesOver");
                objectiveProgress.displayText = level.maxMoves.ToString();
                // Unlike the score entry, the moves-over entry hides its label.
                objectiveProgress.isHideLabel = true;

                objectiveProgressList.Add(objectiveProgress);
            }
            else if (level.typeWinningConditions.Count > 0)
            {
                // When boss data is found, any Boss condition's target becomes the boss hitpoints;
                // this writes into the level itself, so the change stays for later readers.
                BossData boss = gameConfig.GetBoss(level.bossName);
                if (boss != null)
                {
                    // The keys are copied first because assigning into the dictionary while
                    // enumerating its own keys would invalidate the enumerator.
                    foreach (ItemTypeId type in new List<ItemTypeId>(level.typeWinningConditions.Keys))
                    {
                        if (type == ItemTypeId.Boss)
                        {
                            level.typeWinningConditions[type] = boss.hitpoints;
                        }
                    }
                }

                // Only the first key in enumeration order picks the text; for example, if Boss
                // comes first, the key is "objective_boss".
                var keys = new List<ItemTypeId>(level.typeWinningConditions.Keys);
                objectiveDescription.value = localizationService.GetText(LocalizationUtil.GetObjectiveTextKey(keys[0]));
            }
            else if (level.colorWinningConditions.Count > 0)
            {
                objectiveDescription.value = localizationService.GetText("objective_collect");
            }


            // This runs after the branch above, so a level with both a score goal and type
            // conditions lists the score entry first, then one entry per type condition, each
            // starting at 0 with its amount as the target.
            foreach (KeyValuePair<ItemTypeId, int> cond in level.typeWinningConditions)
            {
                int amount = cond.Value;

                var objectiveProgress = new ObjectiveProgress(0, amount, cond.Key);
                objectiveProgress.displayText = amount.ToString();

                objectiveProgressList.Add(objectiveProgress);
            }

            foreach (ColorWinningCondition cond in level.colorWinningConditions)
            {
                int amount = cond.amount;

                // Colour entries also receive the injected colors, which type entries do not.
                var objectiveProgress = new ObjectiveProgress(0, amount, cond.colors, colors);
                objectiveProgress.displayText = cond.amount.ToString();

                objectiveProgressList.Add(objectiveProgress);
            }

        }



    }

    /// <summary>
    /// Any item type not named below falls back to "objective_clear", the same key used for
    /// cannons.
    /// </summary>
    public static class LocalizationUtil
    {
        public static string GetObjectiveTextKey(ItemTypeId key)
        {
            if ((key == ItemTypeId.Drop1) || (key == ItemTypeId.Drop2) || (key == ItemTypeId.Drop3))
            {
                return "objective_coins";
            }
            else if (key == ItemTypeId.Boss)
            {
                return "objective_boss";
            }
            else if ((key == ItemTypeId.Cannon) || (key == ItemTypeId.CannonGem))
            {
                return "objective_clear";
            }
            else if ((key == ItemTypeId.Bomb) || (key == ItemTypeId.Bullet) || (key == ItemTypeId.BulletBomb)
                || (key == ItemTypeId.BulletStar) || (key == ItemTypeId.DoubleBomb) || (key == ItemTypeId.DoubleRainbow)
                || ((int)key >= 29 && (int)key <= 31))
            {
                return "objective_collect";
            }

            return "objective_clear";

        }
    }
}
