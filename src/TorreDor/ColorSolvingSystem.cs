/*
 * Resolves a color activation. The item hits its own cell, then the solve signal receives the
 * activation color and an empty index list. The color read back afterwards and the collected
 * indices drive a lightning effect, and the item is marked for destruction with a sound. Stone
 * bombs and countdown bombs rearm instead, by restoring ColorSolving and dropping Activated and
 * Damage, until a countdown reaches 0.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class ColorSolvingSystem : ColorHandlingSystem
	{
		[Inject]
		public SolveColorsSignal solveColors { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public ShowLightningBoltEffectSignal showLightningBoltEffectSignal { get; set; }
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }
		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[3] { CId.BoardPosition, CId.ColorSolving, CId.Activated };
		}

		protected override void Process(Entity item)
		{
			HitItem(item);
			item.RemoveComponent(CId.ColorSolving);
			ColorId value = GetColorId(item);
			List<int> indices = new List<int>();
			ReturnValue<ColorId> returnValue = new ReturnValue<ColorId>
			{
				value = value
			};
			solveColors.Dispatch(returnValue, indices);
			// Read back because the handler works through the ReturnValue; the lightning effect
			// uses whatever value it holds after the dispatch.
			value = returnValue.value;
			showLightningBoltEffectSignal.Dispatch(ItemEventId.Activated, item, indices, value);
			item.AddComponent<PlaySound>(CId.PlaySound).audioId = AudioId.Rainbow;
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;
			if (itemHelper.IsStoneBomb(item))
			{
				item.EnsureComponent(CId.ColorSolving);
				item.RemoveComponent(CId.Activated);
				item.RemoveComponent(CId.Damage);
				ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
				objectives.AddType(itemType.id);
			}
			else if (itemHelper.IsCountDownStoneBomb(item))
			{
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
				{
					item.EnsureComponent(CId.ColorSolving);
					item.RemoveComponent(CId.Activated);
					item.RemoveComponent(CId.Damage);
				}
				else
				{
					// At 0, the stone countdown bomb's hitpoints are forced to 0 and it is made
					// dissolvable; the plain countdown bomb below is only made dissolvable.
					item.EnsureComponent<Hitpoints>(CId.Hitpoints).amount = 0;
					item.AddComponent(CId.Dissolvable);
				}
			}
			else if (itemHelper.IsCountDownBomb(item))
			{
				RoundCount roundCount = item.GetComponent<RoundCount>(CId.CountDownBomb);
				roundCount.roundCount--;
				AddCountDownEvent(item, roundCount.roundCount);
				if (roundCount.roundCount > 0)
				{
					item.EnsureComponent(CId.ColorSolving);
					item.RemoveComponent(CId.Activated);
					item.RemoveComponent(CId.Damage);
				}
				else
				{
					item.AddComponent(CId.Dissolvable);
				}
			}
		}
	}
}
