/*
 * Scores each entity marked ToBeScored once. After updating passive-skill data, it adds the
 * ScoringValue amount times a merge factor at the item's board index, optionally resets the
 * amount, and removes the marker.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
	public class ScoreItemSystem : Hex4System
	{
		[Inject]
		public IScore score { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDatarPer_Game { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[] { CId.ScoringValue, CId.ToBeScored };
		}

		protected override void Process(Entity item)
		{
			passiveSkillDatarPer_Game.UpdateNormalScore(item);

			var index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			var scoreComp = item.GetComponent<ScoringValue>(CId.ScoringValue);

			// ドロップ合成数を1から2の範囲に収めて係数を作成
			var mergeValue = Mathf.Clamp(item.GetComponent<ToBeScored>(CId.ToBeScored).amount, 1, 2);
			// For example, amount 50 with a merge count of 3 is clamped to a factor of 2 and adds
			// 100.
			score.AddScore(scoreComp.amount * mergeValue, index);
			if (scoreComp.needResetAmount)
			{
				scoreComp.amount = scoreComp.resetAmount;
			}
			item.RemoveComponent(CId.ToBeScored);
		}
	}
}
