/*
 * At turn end, drops the waiting item onto a random eligible gem cell. GetNormalGems picks cells
 * whose item is eatable, colored and changeable and whose cover has item type Normal. RemoveItem
 * clears the current occupant, AddMoveAnimation schedules the throw, and the item is then placed
 * on the board. The marker is removed and the RenderBoostAnimation phase is entered even when no
 * cell qualifies.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	class WaitForEndTurnToReplaceSystem : Hex4System
	{
		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

		[Inject]
		public MoveItemToSignal moveItemTo { get; set; }

		[Inject]
		public IGamePhases phases { get; set; }

		[Inject]
		public DissolveItemSignal dissolveItem { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[] {CId.WaitForEndTurnToReplace};
		}

		private Entity RemoveItem(int index)
		{
			Entity entity = this.board.GetItemAt(LayerId.Items, index);
			// PreventScoring is set before the remove-and-score signal is dispatched. Droppable
			// items keep their view and play a Pipe_Out event; for other items the view is
			// removed, and the entity then found at the index has all its components removed.
			entity.EnsureComponent(CId.PreventScoring);

			if (entity.HasComponent(CId.Droppable))
			{
				removeAndScoreItem.Dispatch(entity, 
					new RemoveAndScoreItem.Options{removeView = false, spawnItem = false});
				var itemEvents = entity.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent = new ItemEvents.Event { id = ItemEventId.Pipe_Out };
				itemEvent.AddBaseDelay(entity);
				itemEvents.events.Add(itemEvent);
			}
			else
			{
				removeAndScoreItem.Dispatch(entity, 
					new RemoveAndScoreItem.Options{removeView = true, spawnItem = false});
				
				entity = board.GetItemAt(LayerId.Items, index);
				entity.RemoveAllComponents();
			}
			return entity;
		}

		private void AddMoveAnimation(Entity target, int targetIndex, float delay)
		{
			target.EnsureComponent<Delay>(CId.DelayFinishingPhase).delay = 1f;
			// The move takes 0.8 seconds with SineEaseOut and starts after the given delay. The
			// Throw event uses the same delay, so the move and the event start together, and
			// DelayFinishingPhase is set to 1 second.
			moveItemTo.Dispatch(target, targetIndex, 0.8f, false);
			var comp = target.GetComponent<Moving>(CId.Moving);
			comp.delay = delay;
			comp.equation = Equations.SineEaseOut;
			var itemEvents = target.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event { id = ItemEventId.Throw };
			itemEvent.delay = comp.delay;
			itemEvents.events.Add(itemEvent);
		}

		protected override void Process(Entity item)
		{
			var gameItems = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);

			List<int> allValidIndices = new List<int>();

			GetNormalGems(gameItems, allValidIndices);
			if (allValidIndices.Count > 0)
			{
				// UnityEngine's integer Random.Range excludes its upper bound, so every collected
				// index can be chosen.
				int index = allValidIndices[Random.Range(0, allValidIndices.Count)];
				RemoveItem(index);
				AddMoveAnimation(item, index, 0.3f);
				board.SetItemAt(LayerId.Items, item, index, false);
			}
			item.RemoveComponent(CId.WaitForEndTurnToReplace);
			phases.Enter(PhaseType.RenderBoostAnimation);
		}

		protected void GetNormalGems(IEnumerable<Entity> normalEneites, List<int> allValidIndices)
		{
			foreach (var entity in normalEneites)
			{
				var boardPos = entity.GetComponent<BoardPosition>(CId.BoardPosition);
				if (boardPos == null || !entity.HasComponent(CId.Eatable) || !entity.HasComponent(CId.ItemColor))
				{
					continue;
				}

                if (this.itemHelper.IsStopDestroying(boardPos.index) || this.itemHelper.IsNoChangeColor(boardPos.index))
                {
					continue;
                }

				ItemType coverType = null;
				var coverEntity = board.GetItemAt(LayerId.Covers, boardPos.index);
				if (coverEntity != null)
				{
					coverType = coverEntity.GetComponent<ItemType>(CId.ItemType);
				}

				// Only cells with a cover whose type is Normal qualify; a cell without a cover is
				// excluded.
				if (coverType != null && coverType.id == ItemTypeId.Normal)
				{
					allValidIndices.Add(boardPos.index);
				}
			}
		}
	}
}
