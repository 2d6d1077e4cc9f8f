/*
 * Clears an entity that is being reset. It drops the entity from the hinted items and plays any
 * pending add-moves reward. It then asks the view to remove itself after the entity's destroy
 * delay and finally strips every component.
 */
using strange.extensions.command.impl;

using Entitas;
using UnityEngine;
namespace TorreDor
{
	public class ResetItem : Command
	{
		[Inject]
		public  Entity item { get; set; }

		[Inject]
		public  IHint hint { get; set; }

		[Inject]
		public  ILevelList levelList { get; set; }

		[Inject]
		public  IRound round { get; set; }

		[Inject]
		public  UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public  AddMovesFlyUISignal addMovesFlyUI { get; set; }

		[Inject]
		public  IBoard board { get; set; }
		
		
		public override void Execute()
		{
			if ( hint.hintedItems.Contains( item ) )
				hint.hintedItems.Remove( item );
				
			// The reward and view removal happen only for entities with a non-null view. All
			// others go straight to component removal.
			if (item.HasComponent(CId.ViewComponent))
			{
                ViewComponent viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
				if(viewComponent.view != null)
                {
                    // Any exception in this block is logged with the view, level index and item,
                    // and the final RemoveAllComponents still runs.
                    try
                    {
                        if (item.HasComponent(CId.AddMovesByHit))
                        {
                            // The flying add-moves counter plays only when the CId.None component
                            // is absent. Both marker components are removed in either case.
                            if (!item.HasComponent(CId.None))
                            {
                                AddMovesComponent addMovesComponent = item.EnsureComponent<AddMovesComponent>(CId.AddMoves);
                                int gemIndex = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
                                // The board position is raised by 1.4 on y, projected through the
                                // main camera and unprojected through the UI camera. z is zeroed
                                // so the counter appears on the UI plane.
                                Vector2 texPools = board.GetScreenPos(gemIndex);
                                texPools.y += 1.4f;

                                Vector3 itemCenter = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(texPools));
                                itemCenter.z = 0;
                                addMovesFlyUI.Dispatch(itemCenter, addMovesComponent.moves, round, updateGameUI);
                            }
                            item.RemoveComponent(CId.None);
                            item.RemoveComponent(CId.AddMovesByHit);
                        }
                        // The view's removal is timed by the DelayDestroy delay, which
                        // EnsureComponent supplies even if the entity had none set.
                        viewComponent.view.Remove(item.EnsureComponent<Delay>(CId.DelayDestroy).delay);
                    }
                    catch 
                    {
                        Log.Error("ResetItem component view Remove  " + viewComponent.view + " level number " + levelList.currentLevelIndex + " item " + item.ToString(), "");
                    }
                    
                }
					
			}
			

			// Runs for every item, whether or not it had a view and whether or not the view
			// removal threw.
			item.RemoveAllComponents();
		}
		
	}

}
