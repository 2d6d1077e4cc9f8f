/*
 * Runs the up-down snake companion from the activated cell. The cell must hold an Eatable item and
 * must not stop destroying; otherwise the command does nothing. The snake eats the centre, then
 * grows a north path and a south path one cell per iteration. Each step needs the next cell to be
 * Eatable, not DestroyStopping and not behind a block edge. Each eaten cell's hits wait until the
 * snake's arrival time. Two snake entities then receive the paths so they can animate along them.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class ActivateSnakeUpDownCompanion : ActivateCompanion
	{
		[Inject] public IEntityCache entityCache {get;set;}
		[Inject] public InitItemSignal initItem {get;set;}
		[Inject] public ISettings settings { get; set; }
		[Inject] public HitItemSignal hitItem {get;set;}
		[Inject] public IItemHelper itemHelper { get; set; }
		
		public override void Execute ()
		{
			if(!board.GetItemAt(LayerId.Items, activatedIndex).HasComponent(CId.Eatable)
				|| itemHelper.IsStopDestroying(activatedIndex))
				return;
			
			skillType = CompanionTypeId.Snake_Up_Down;
			
			int centerIndex = activatedIndex;
			int upIndex		= activatedIndex;
			int downIndex	= activatedIndex;
			
			List<MoveStep> upPath	= new List<MoveStep>();
			List<MoveStep> downPath	= new List<MoveStep>();
			
			int maxHeight = board.height;
			
			EatItem(centerIndex, 0f);
			
			// Both paths start with a zero-time step at the centre with no direction.
			upPath.Add(new MoveStep(){
				targetPosition 		= board.GetScreenPos(centerIndex),
				targetTime			= 0f,
				direction			= BoardNeighbors.NONE
			});
			
			downPath.Add(new MoveStep(){
				targetPosition 		= board.GetScreenPos(centerIndex),
				targetTime			= 0f,
				direction			= BoardNeighbors.NONE
			});
			
			// Board height bounds the number of steps. Both directions advance in the same
			// iteration, so step i gets time (i+1)*snakeStepDelay in both; with a delay of 0.1 the
			// third step lands at 0.3. When a step fails, the index stays put and later iterations
			// test the same neighbour again.
			for(int i=0;i<maxHeight;i++)
			{			
				int neighborUp 			= board.GetNeighborIndex(upIndex, BoardNeighbors.NORTH);
				Entity neighborUpItem 	= board.GetItemAt(LayerId.Items, neighborUp);
				
				if(neighborUpItem.HasComponent(CId.Eatable) && 
					!neighborUpItem.HasComponent(CId.DestroyStopping) &&
					!board.HaveBlockEdge(upIndex,neighborUp))
				{
					board.GetDirection(upIndex,neighborUp);
					upIndex = neighborUp;
					
					Vector2 targetPosition 	= board.GetScreenPos(upIndex);
					float targetTime		= (i + 1) * settings.snakeStepDelay;
					
					upPath.Add(new MoveStep(){
						targetPosition 		= targetPosition,
						targetTime			= targetTime,
						direction			= BoardNeighbors.NORTH
					});
					
					EatItem(neighborUp, targetTime);
				}
				
				int neighborDown 			= board.GetNeighborIndex(downIndex,BoardNeighbors.SOUTH);
				Entity neighborDownItem 	= board.GetItemAt(LayerId.Items, neighborDown);
				
				if(neighborDownItem.HasComponent(CId.Eatable)
					&& !neighborDownItem.HasComponent(CId.DestroyStopping)
					&& !board.HaveBlockEdge(downIndex,neighborDown))
				{
					board.GetDirection(downIndex, neighborDown);
					downIndex = neighborDown;

					Vector2 targetPosition 	= board.GetScreenPos(downIndex);
					float targetTime		= (i + 1) * settings.snakeStepDelay;

					downPath.Add(new MoveStep() {
						targetPosition 		= targetPosition,
						targetTime			= targetTime,
						direction			= BoardNeighbors.SOUTH
					});
					
					EatItem(neighborDown, targetTime);
				}	
			}
			
			CreateSnakeItem(activatedIndex, upPath);
			CreateSnakeItem(activatedIndex, downPath);
			
			ActivatedCompanion();
			EnterHandleItemsPhase();
		}
		
		/// <summary>
		/// Creates a fresh entity initialised at the index, marks it Recycle and attaches an
		/// Activated event that carries the path under "path".
		/// </summary>
		private void CreateSnakeItem(int index, List<MoveStep> path)
		{
			Entity etsnake = entityCache.CreateEntity();
			initItem.Dispatch(etsnake, "n", index, new InitItemOptionsVO(){initFromLevelData = false});
			etsnake.AddComponent(CId.Recycle);
			
			ItemEvents ev = etsnake.EnsureComponent<ItemEvents>(CId.ItemEvents);
			
			ItemEvents.Event newEvent = new ItemEvents.Event {
				id = ItemEventId.Activated
			};
			newEvent.options["path"] = path;
			ev.events.Add(newEvent);
		}
		
		/// <summary>
		/// Removing Eatable first means a later step can't eat this cell again. Every entity in the
		/// cell gets ItemEventsBaseDelay set to targetTime, so its events wait for the snake. Items
		/// with CollateralDelay are triggered instead of hit, and auto merging is prevented for
		/// them. Other cells get destroying hits on covers, items and fields, in that order.
		/// </summary>
		private void EatItem(int boardIndex, float targetTime)
		{
			Entity item = board.GetItemAt(LayerId.Items, boardIndex);
			item.RemoveComponent(CId.Eatable);
			
			foreach(Entity filedItem in board.GetItemsAt(boardIndex))
			{
				Delay delayStart = filedItem.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
				delayStart.delay = targetTime;
			}
			
			if(item.HasComponent(CId.CollateralDelay))
			{
					ItemEvents ev = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
					ItemEvents.Event newEvent = new ItemEvents.Event () {
					id = ItemEventId.Triggered
					};
					newEvent.AddBaseDelay(item);
					ev.events.Add(newEvent);				
					item.EnsureComponent(CId.Triggered);
					item.PreventComponent(CId.AutoMerging);
			}
			else
			{
				board.GetItemAt(LayerId.Covers, boardIndex);
				
				HitLayer(LayerId.Covers, 	boardIndex, targetTime, true);
				HitLayer(LayerId.Items, 	boardIndex, targetTime, true);
				HitLayer(LayerId.Fields, 	boardIndex, targetTime, true);
			}
		}		
		
		private void HitLayer(LayerId layer, int boardIndex, float targetTime, bool destroy)
		{
			// Dispatches a hit with the given destroy flag on the entity of one layer at the cell.
			Entity item = board.GetItemAt(layer, boardIndex);
			
			hitItem.Dispatch(item, destroy);
		}
	}
}
