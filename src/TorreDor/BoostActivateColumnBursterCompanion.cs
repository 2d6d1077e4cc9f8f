/*
 * Acts only when the cell can take a burster. It then clears three columns: the activated one and
 * one on each side, skipping any that fall off the board. Every cell in those columns is hit
 * collaterally, and each column gets a burster effect fired north from the activation row. The
 * affected cells are animated, and the boss takes damage equal to their count.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateColumnBursterCompanion : BoostActivateCompanion
	{
		[Inject] public HitCollateralSignal hitCollateral {get;set;}
		[Inject] public IAnimationHelper animationHelper { get; set; }
		[Inject] public ISettings settings { get; set; }
		[Inject] public IItemFactory itemFactor { get; set; }
		[Inject] public IEntityCache repo { get; set; } 
		[Inject] public HitBossSignal hitBoss { get; set; }
		
		public override void Execute ()
		{
			if(CanPutBurster(activatedIndex))
			{
				int x = board.GetGridX(activatedIndex);
				int y = board.GetGridY(activatedIndex);
				
				List<int> affectedIndices = new List<int>();
				
				// At x = 0 the left column is -1 and is skipped, so only two columns are cleared.
				DissolveRow(x, y, affectedIndices);
				DissolveRow(x-1, y, affectedIndices);
				DissolveRow(x+1, y, affectedIndices);
				
				animationHelper.AddDelayedAnimation(activatedIndex, affectedIndices, settings.bulletAnimationDelay, 0f);
				// Three full columns on a board nine high give 27 indices and 27 damage.
				hitBoss.Dispatch(affectedIndices, affectedIndices.Count, true);		
				
				ActivatedCompanion();
				EnterHandleItemsPhase();
			}
		}
		
		/// <summary>
		/// x is fixed and every row is visited, so this clears a column, not a row.
		/// </summary>
		private void DissolveRow(int x, int y, List<int> affectedIndices)
		{
			if( x < 0 || x >= board.width)
				return;

			for(int i = 0; i < board.height; i++)
			{
				int index = board.GetIndex(x, i);
				affectedIndices.Add(index);
				hitCollateral.Dispatch(index, false);
			}
			
			int centerIndex = board.GetIndex(x, y);
			
			Entity burster = repo.CreateEntity();
			itemFactor.InitColumnBursterEffect(burster, centerIndex);
			
			ItemEvents ev = burster.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event newEvent = new ItemEvents.Event () {
				id = ItemEventId.Activated
			};
			newEvent.options["directions"] = new int[]{BoardNeighbors.NORTH};
			newEvent.options["terminateAfterRunning"] = true;
			newEvent.delay = 0f;
			ev.events.Add(newEvent);
		}
		
		/// <summary>
		/// Any SwapBlocking entity in the cell forbids placement. At least one entity must have
		/// ItemColor without Climbing or NoChangeColor.
		/// </summary>
		private bool CanPutBurster(int index)
		{
			IList<Entity> fieldItems = board.GetItemsAt(index);
			bool hasSwapBlocked = false;
			bool hasColor = false;
			foreach(Entity item in fieldItems)
			{
				hasSwapBlocked |= item.HasComponent(CId.SwapBlocking);
				
				hasColor |= item.HasComponent(CId.ItemColor)
							&& !item.HasComponent(CId.Climbing)
							&& !item.HasComponent(CId.NoChangeColor);
			}
			
			return !hasSwapBlocked & hasColor;
		}
	}
}
