/*
 * Base for companion commands that act on activatedIndex. Subclasses check the cell, apply their
 * effect, then call ActivatedCompanion and EnterHandleItemsPhase in that order. ActivatedCompanion
 * plays the sound and marks the round as needing a possible move with a boost as its last action.
 * It also resets the hint and counts a move without viral spread. It then stops spreading and
 * climbing for this turn.
 */
using UnityEngine;
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public abstract class BoostActivateCompanion : Command
	{
		[Inject] public int activatedIndex {get;set;}
		[Inject] public IBoard board { get; set; }
		[Inject] public ICompanion companion { get; set; }
		[Inject] public ResetHintSignal resetHint { get; set; }
		[Inject] public IRound round { get; set; }
		[Inject] public IRoundStats roundStats { get; set; }
		[Inject] public IGamePhases phases { get; set; }
		[Inject] public IViralSpread viralSpread {get;set;}
		[Inject] public IClimber climber {get;set;}
		[Inject] public IAudioService audioService { get; set; }
		[Inject] public ICurrentMove move {get;set;}
		[Inject] public ITutorial tutorial { get; set; }
		[Inject]public EnterHandleItemsSignal enterHandleItems { get; set; }
		[Inject]public IObjectives objectives { get; set; }
		
		protected void ActivatedCompanion()
		{
			audioService.Play(AudioId.UseCompanion, true);
			round.createPossibleMove = true;
			round.lastActionType = LastActionType.UseBoost;
			resetHint.Dispatch();
			viralSpread.movesWithoutSpread += 1;
			viralSpread.isSpreading = false;
			climber.shouldClimb = false;
		}
		
		protected virtual void EnterHandleItemsPhase()
		{
			enterHandleItems.Dispatch();
		}
		
		protected bool HasColor(int index)
		{
			return board.GetItemAt(LayerId.Items, index).HasComponent(CId.ItemColor);
		}
		
		/// <summary>
		/// The item must have ItemType. Its type counts once toward the objectives, and its colour
		/// counts once when it has one.
		/// </summary>
		protected void AddToObjective(Entity item)
		{
			ItemType type = item.GetComponent<ItemType>(CId.ItemType);
			objectives.AddType(type.id, 1);
			if(item.HasComponent(CId.ItemColor))
			{
				ItemColor color = item.GetComponent<ItemColor>(CId.ItemColor);
				objectives.AddColor(color.id, 1);
			}
		}
	}
}
