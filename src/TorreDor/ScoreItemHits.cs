/*
 * Scores the hits on a layered item and adds the result to IScore at the item's board index. The
 * base is the objective or obstacle layer score times the hits done. An optional Score_Scale
 * raises the result once, and the base and extra parts are recorded on the victory view. A
 * skill-sourced Score_More buff also counts the score toward amountBySkill.
 */
using strange.extensions.command.impl;
using System;
using Entitas;

namespace TorreDor
{
    public class ScoreItemHits : Command
    {
        [Inject]
        public Entitas.Entity item { get; set; }

        [Inject]
        public IScore score { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IColors colors { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDatarPer_Game { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        public override void Execute()
        {

            // Items missing any of LayerScoring, ItemType, Hitpoints or Damage score nothing and
            // are not passed on to the passive-skill data.
            if (!HasRequiredComponents(item)) return;

            passiveSkillDatarPer_Game.UpdateLayerScore(item);

            Hitpoints hitpoints = item.GetComponent<Hitpoints>(CId.Hitpoints);
            // A destroying hit scores every remaining hitpoint; any other hit scores one, or zero
            // when no hitpoints remain.
            int hitsDone = item.GetComponent<Damage>(CId.Damage).destroy ? hitpoints.amount : Math.Min(1, hitpoints.amount);

            ItemTypeId typeId = item.GetComponent<ItemType>(CId.ItemType).id;
            int scoreLayer = level.IsObjectiveType(typeId) ? settings.scoreObjectiveLayer : settings.scoreObstacleLayer;
            int scoreAmount = scoreLayer * hitsDone;

            BoardPosition position = item.GetComponent<BoardPosition>(CId.BoardPosition);


            // Scale the scoring amount
            var scale = item.GetComponent<Score_Scale>(CId.Score_Scale);
            if (scale != null)
            {
                if (scale.scale > 0f)
                {
                    // For example, a score of 50 with scale 1.5 gives scaled 25: baseScore gains
                    // 50, happinessScore gains 25, and 75 is added.
                    var scaled = (int) (scoreAmount*scale.scale) - scoreAmount;
                    uiState.victoryView.baseScore += scoreAmount;
                    uiState.victoryView.happinessScore += scaled;
                    scoreAmount += scaled;
                }

                // The scale is zeroed even when it was not positive, so a scale applies to one
                // scoring only.
                scale.scale = 0f;
            }

            BuffArg skillScoreBuff = item.GetComponent<BuffArg>(CId.Score_More);
            if (skillScoreBuff != null && skillScoreBuff.isSkill)
            {
                score.amountBySkill += scoreAmount;
                // The buff is removed after counting, so later hits on the same item do not count
                // toward amountBySkill again.
                item.RemoveComponent(CId.Score_More);
            }

            score.AddScore(scoreAmount, position.index);
        }

        private bool HasRequiredComponents(Entitas.Entity item)
        {
            return item.HasComponent(CId.LayerScoring) && item.HasComponent(CId.ItemType) && item.HasComponent(CId.Hitpoints) && item.HasComponent(CId.Damage);
        }
    }
}
