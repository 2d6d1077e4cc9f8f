/*
 * Turns a drag between two board cells into a swap attempt while the game is receiving input. It
 * reads the pair's origin and target indices, gives up on non-neighbors and on cells holding swap-
 * or input-blocking items, and checks the level's block-edge data for the edge between the two
 * cells. A blocked edge plays a half-return animation. An open edge with swappable items on both
 * cells does a full swap, using the helpers in HandleInput. Unless it returns early, the command
 * clears the move's dragStarted flag at the end.
 */
using Entitas;
using System.Collections.Generic;

namespace TorreDor
{
	public class HandleDragInput : HandleInput
	{
		[Inject]public PairData pair{get;set;}
		[Inject]public ILevel level {get;set;}

		public override void Execute ()
		{
			if(phases.currentType == PhaseType.ReceivingInput && this.move.dragStarted)
			{
				int origin = pair.originIndex;
				int target = pair.targetIndex;

				// Returning here skips the dragStarted reset at the end, so the flag stays set.
				if(!this.board.AreNeighbors(origin, target)){return;}

				IList<Entity> originItems = this.board.GetItemsAt(origin);
				IList<Entity> targetItems = this.board.GetItemsAt(target);
				bool hasBlocker = this.HasBlocker (originItems, targetItems, CId.SwapBlocking);
				bool hasInputBlocker = this.HasBlocker (originItems, targetItems, CId.InputBlocking);
				bool blockEdgeBlocked = false;
				int side;

				// Returns -1 when no block edge lies between the two cells; otherwise side selects
				// which bit is tested below.
				int blockEdgeIndex = board.FindBlockEdgeNeighbor(origin, target, out side);
				if (blockEdgeIndex != -1) {
					int gridX = board.GetGridX (blockEdgeIndex);
					int gridY = board.GetGridY (blockEdgeIndex);

					// The lookup uses the row shifted by scrollOffset, e.g. grid row 2 with an
					// offset of 5 reads row 7 of the level's edge data.
					gridY = gridY + this.board.scrollOffset;
						
					string edgesAsBinStr = this.level.GetFromBlockEdge(gridX, gridY);
					// int.Parse reads the text as a decimal number and throws on non-numeric text;
					// bits of the resulting value are then tested per side.
					int edgesAsInt = int.Parse (edgesAsBinStr);

					// Side 2 tests bit 1, side 3 bit 2 and side 4 bit 4; any other side leaves the
					// edge open. E.g. a parsed value of 6 blocks sides 3 and 4 but not side 2.
					switch (side)
					{
						case 2:					
							if ((edgesAsInt & 1) > 0) 
							{
								blockEdgeBlocked = true;
							}
							break;				
						case 3:						
							if ((edgesAsInt & 2) > 0) 
							{
								blockEdgeBlocked = true;
							}
							break;
						case 4:						
							if ((edgesAsInt & 4) > 0) 
							{
								blockEdgeBlocked = true;
							}
							break;
					} 			
				}

				// Blockers are checked only after the edge lookup, so the lookup and its parse
				// still run for blocked cells.
				if(hasBlocker || hasInputBlocker){return; }

				Entity originSwappable = this.FindByComponent (originItems, CId.Swappable);
				Entity targetSwappable = this.FindByComponent (targetItems, CId.Swappable);
				bool canSwap = originSwappable != null && targetSwappable != null;

				// A blocked edge takes precedence over canSwap: the half return plays even if a
				// cell lacks a Swappable item. With neither case true, only the flag reset below
				// runs.
				if (blockEdgeBlocked) 
				{
					this.SetSelectionLayer(this.move.origin, false);
					this.SwapItemsHalfReturn(origin, target);
				}
				else if(canSwap)
				{
					this.SetSelectionLayer(this.move.origin, false);
					this.SwapItems(origin, target);
				}
			}
			else if (phases.currentType != PhaseType.RenderSnappingIn &&
				phases.currentType != PhaseType.RenderSnappingBack &&
				phases.currentType != PhaseType.RenderRefilling &&
				phases.currentType != PhaseType.RenderDissolving &&
				phases.currentType != PhaseType.HandleItems &&
				phases.currentType != PhaseType.ReceivingInput &&
				phases.currentType != PhaseType.RenderResultingBoard &&
				phases.currentType != PhaseType.ActivatingCompanion &&
				phases.currentType != PhaseType.TurnEndActions &&
				phases.currentType != PhaseType.CleaningUp &&
				phases.currentType != PhaseType.Scoring &&
				phases.currentType != PhaseType.RenderInitialBoard &&
				phases.currentType != PhaseType.AdjustRefilledColors &&
				phases.currentType != PhaseType.Pausing &&
				phases.currentType != PhaseType.Losing &&
				phases.currentType != PhaseType.Winning &&
				phases.currentType != PhaseType.ActivatingBoost &&
				phases.currentType != PhaseType.RenderBoostAnimation &&
				phases.currentType != PhaseType.BossAction &&
				phases.currentType != PhaseType.LastHurrahRenderItemPlacing &&
				phases.currentType != PhaseType.LastHurrahRenderFireworks &&
				phases.currentType != PhaseType.LastHurrahHandleItems &&
				phases.currentType != PhaseType.LastHurrahScoring &&
				phases.currentType != PhaseType.LastHurrahCleanUp) {

				// Phases missing from this chain log a warning, while the listed phases drop the
				// drag silently.
				Log.Warning ("HandleDragInput drag error " + this.phases.currentType);
			}
			this.move.dragStarted = false;				
		}

		/// <summary>
		/// True when either list holds an entity with the component; the origin list is searched
		/// first.
		/// </summary>
		private bool HasBlocker(IList<Entity> origins, IList<Entity> targets, int compId)
		{
			return (FindByComponent (origins, compId) ?? FindByComponent(targets, compId)) != null;
		}
	}
}
