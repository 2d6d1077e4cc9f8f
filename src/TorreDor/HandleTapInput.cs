/*
 * Routes a tap on a board cell by the current phase: companion activation, boost targeting or
 * normal play. Taps in any other phase are ignored. In normal play it runs a selection state kept
 * in the shared move object. A first tap selects an origin, and a tap on a neighbor starts a full
 * or half-return swap. Tapping the origin again clears the selection, and any tap after a recorded
 * target re-selects. While the tutorial waits for a touch, the tap only advances the tutorial.
 */
using Entitas;
using System.Collections.Generic;

namespace TorreDor
{
	public class HandleTapInput : HandleInput
	{
		[Inject]public int index{get;set;}
		[Inject]public ActivateCompanionSignal activateCompanion{get;set;}
		[Inject]public ITutorial tutorial{get;set;}
		[Inject]public ILevel level{get;set;}
		[Inject]public AdvanceTutorialSignal advanceTutorial{get;set;}
		[Inject]public TutorialGemSwapSignal tutorialGemSwapSignal{get;set;}
		[Inject]public IBoost boost {get;set;}
		[Inject]public MissionDoneSignal missionDone{get;set;}
		[Inject]public BoostInputSignal boostInputSignal{get;set;}
		[Inject]public CompanionSkilltInputSignal companionSkillInputSignal{get;set;}

		/// <summary>
		/// Boosts are refused when the tapped cell holds an input-blocking item.
		/// </summary>
		private bool shouldAcceptBoostInput => !this.HasComponent (CId.InputBlocking);

		public override void Execute ()
		{			
			switch(phases.currentType)
			{
			case PhaseType.ActivatingCompanion:
				HandleActivationInput();
				break;
			case PhaseType.ActivatingBoost:
				HandleBoostInput();
				break;
			case PhaseType.ReceivingInput:
				HandleNormalInput();
				break;
			}
		}

		private void HandleActivationInput()
		{
			// ColorCollect companions accept taps even on input-blocked cells.
			if (this.level.companionType == CompanionTypeId.ColorCollect || !this.HasComponent(CId.InputBlocking))
			{
				this.companionSkillInputSignal.Dispatch (this.index);
			}
		}

		private void HandleBoostInput()
		{
			if (!this.shouldAcceptBoostInput) return;

			this.boostInputSignal.Dispatch (this.boost, this.index, this.advanceTutorial);
		}

		private void HandleNormalInput()
		{			
			if(this.tutorial.touchToContinue)
			{
				this.advanceTutorial.Dispatch();
			}
			else if(IsSwappable(index))
			{
				// -1 means no pair is pending. SwapItems stores the tapped index here and
				// ResetSelection stores -2, and both of these send the next tap to the else
				// branch.
				if (move.target==-1) 
				{
					bool isNeighbor = this.board.AreNeighbors (this.move.origin, this.index);
					bool blockEdgeBlocked = false;
					int side;
					int blockEdgeIndex = board.FindBlockEdgeNeighbor(this.index, this.move.origin, out side);

					// Same block-edge test as in HandleDragInput: sides 2, 3 and 4 check bits 1, 2
					// and 4 of the parsed edge value.
					if (blockEdgeIndex != -1) {
						int gridX = board.GetGridX (blockEdgeIndex);
						int gridY = board.GetGridY (blockEdgeIndex);

						gridY = gridY + this.board.scrollOffset;
							
						string edgesAsBinStr = this.level.GetFromBlockEdge(gridX, gridY);
						int edgesAsInt = int.Parse (edgesAsBinStr);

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
					// dragStarted is set in both branches; HandleDragInput only acts while that
					// flag is set.
					if (isNeighbor) {

						if (!blockEdgeBlocked) {
							this.move.dragStarted = true;
							this.SetSelectionLayer (this.move.origin);
							this.SetSelectionLayer (this.index);
							this.SwapItems (this.move.origin, this.index);

						} 
						else
						{
							this.move.dragStarted = true;
							this.SetSelectionLayer (this.move.origin);
							this.SetSelectionLayer (this.index);
							this.SwapItemsHalfReturn(this.move.origin, this.index);
						}
					}
					else if(move.origin == index)
					{
						ResetSelection();
					}
					else
					{
						// A non-neighbor tap moves the selection: the old origin is deselected and
						// the tapped cell becomes the selected origin.
						SelectOrigin();
					}
				}
				else 
				{
					this.SelectOrigin ();
					// After a swap stored target 7, a tap on cell 5 selects 5 and restores target
					// -1, so the next tap is read as a second tap.
					this.move.target = -1;
				}
			}
		}
				
		/// <summary>
		/// Requires a Swappable item and no SwapBlocking or InputBlocking item in the cell; an
		/// empty cell returns false.
		/// </summary>
		protected bool IsSwappable(int index)
		{
			IList<Entity> items = this.board.GetItemsAt (index);

            Entity blocker = this.FindByComponent(items, CId.SwapBlocking);
            if(blocker == null){ blocker = this.FindByComponent(items, CId.InputBlocking); }

			Entity swappable =  this.FindByComponent (items, CId.Swappable);
			return blocker == null && swappable != null;
		}

		/// <summary>
		/// Checks only the tapped cell given by the injected index.
		/// </summary>
		private bool HasComponent(int compId)
		{
			IList<Entity> items = this.board.GetItemsAt (index);
			return this.FindByComponent (items, compId) != null;
		}

		private void SelectOrigin()
		{
			this.SetSelectionLayer (this.move.origin);
			this.move.origin = this.index;
			this.SetSelectionLayer (this.move.origin, true);
		}

		private void ResetSelection()
		{
			this.SetSelectionLayer (this.move.origin);
			this.move.target = -2;
		}

	}
}
