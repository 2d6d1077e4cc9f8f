/*
 * Moves climbing items one step upward when climbing is enabled. Each climber swaps with a
 * climbable item to the north, north-east or north-west, or crushes that cell's stack when it is
 * blocked. The shouldClimb flag is cleared on entry, so one call does one run until the flag is
 * set again. Items already moved in the run are skipped, so a swap partner is not moved twice.
 * Climbers reported as reaching the top are collected on the climber, and didClimb tells the
 * caller whether anything moved.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

using TorreDor;
using Alsanor.Utils.Math;

namespace TorreDor
{
	public class HandleClimbing : Command
	{
		[Inject]
		public ReturnValue<bool> didClimb { get; set; }
		[Inject]
		public IClimber climber { get; set; }
		[Inject]
		public IItemFactory itemFactory { get; set; }
		[Inject]
		public IBoard board { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public IEntityCache itemCache { get; set; }
		[Inject]
		public ScoreItemHitsSignal scoreItemHits { get; set; }
		[Inject]
		public RemoveAndScoreItemSignal removeAndScore {  get;  set; }
		[Inject]
		public DissolveItemSignal dissolveItem { get; set; }
		[Inject]
		public IItemHelper itemHelper { get; set; }
		[Inject]
		public IConnections connections { get; set; }
		[Inject]
		public HitAllLayersSignal hitAlllayers { get; set; }

		/// <summary>
		/// Shuffled in place on every GetNeighbors call, so the order in which the two diagonals
		/// are tried varies.
		/// </summary>
		private IList<int> _upperDiagonals = new List<int> { BoardNeighbors.NORTH_EAST, BoardNeighbors.NORTH_WEST };

		public override void Execute()
		{
			didClimb.value = false;
			if (!climber.shouldClimb)
				return;
			climber.shouldClimb = false;

			var boardIndices = new List<int>(board.allIndices);
			var itemsMoved = new List<Entity>();

			// Indices are walked in allIndices order. A climber moved into a later index is caught
			// by itemsMoved instead of climbing again.
			for (var i = 0; i < boardIndices.Count; i++)
			{
				var index = boardIndices[i];
				var item = board.GetItemAt(LayerId.Items, index);
				if (!itemsMoved.Contains(item) && item.HasComponent(CId.Climbing) && !itemHelper.IsCoverConstrain(index))
				{
					var neighbors = GetNeighbors(index);
					var result = HandleClimbUp(neighbors, itemsMoved, index, item, true);

					// Helper climbers and friendly climber bombs are not added to
					// climbersReachedTop. A helper climber at the top instead hits all layers at
					// its index.
					if (result.didReachTheTop && !item.HasComponent(CId.HelpClimber) && !item.HasComponent(CId.FriendlyClimberBomb))
					{
						climber.climbersReachedTop.Add(item);
					}
					else if (result.didReachTheTop && item.HasComponent(CId.HelpClimber))
					{
						hitAlllayers.Dispatch(index, true);
					}

					didClimb.value |= result.didClimb;
				}
			}
		}

		private IList<Neighbor> GetNeighbors(int index)
		{
			var neighbors = new List<Neighbor>();
			// North is always tried first, then the two diagonals in shuffled order.
			var directions = new List<int>() {BoardNeighbors.NORTH };
			
			_upperDiagonals.Shuffle();
			directions.AddRange(_upperDiagonals);
			for (var i = 0; i < directions.Count; i++)
			{
				var direction = directions[i];
				var neighborIndex = board.GetNeighborIndex(index, direction);
				if (neighborIndex != -1 && !itemHelper.IsCoverConstrain(neighborIndex))
				{
					var neighborCover = board.GetItemAt(LayerId.Covers, neighborIndex);
					var neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);
					var isPortal = false;

					// Heading north into a portal exit jumps to the connected cover and targets
					// the cell north of it.
					if (direction == BoardNeighbors.NORTH && neighborCover.HasComponent(CId.PortalExit))
					{
						neighborIndex = connections.GetConnection(LayerId.Covers, neighborIndex);
						neighborIndex = board.GetNeighborIndex(neighborIndex, BoardNeighbors.NORTH);
						isPortal = true;
					}
					else if (direction == BoardNeighbors.NORTH && neighborItem.HasComponent(CId.Window))
					{
						// Advances north past consecutive window items. A neighbor index of 0 or
						// below ends the walk.
						var tempIndex = neighborIndex;
						while (neighborItem.HasComponent(CId.Window) && tempIndex > 0)
						{
							neighborIndex = tempIndex;

							tempIndex = board.GetNeighborIndex(neighborIndex, direction);
							if (tempIndex > 0)
							{
								neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);
							}
						}
					}

					// A portal jump at the top row yields -1, and such neighbors are dropped.
					if (neighborIndex > -1)
					{
						neighbors.Add(new Neighbor{ index = neighborIndex, isPortal = isPortal, direction = direction });
					}
				}
			}

			return neighbors;
		}

		private struct HandleClimpUpResult
		{
			public bool didClimb;
			public bool didReachTheTop;
		}

		private struct Neighbor
		{
			public int index;
			public bool isPortal;
			public int direction;
		}

		/// <summary>
		/// Tries neighbors in order and stops at the first success. A free climbable neighbor is
		/// swapped with the climber; a blocked one is crushed when forceClimb is set, which it
		/// always is here. didReachTheTop compares lose-condition hits with the full neighbor
		/// count, so skipped neighbors make it false. Three neighbors with three lose-condition
		/// cells give true, and an empty list also gives true because 0 equals 0.
		/// </summary>
		private HandleClimpUpResult HandleClimbUp(IList<Neighbor> neighbors, List<Entity> itemsMoved, int index, Entity item, bool forceClimb)
		{
			var success = false;
			var countOffLimitNeighbors = 0;
			foreach (var neighbor in neighbors)
			{
				var neighborIndex = neighbor.index;
				var neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);
				if (itemHelper.IsCoverConstrain(neighborIndex) || board.HaveBlockEdge(index, neighborIndex))
					continue;

				if (neighborItem.HasComponent(CId.Climbable))
				{
					if (!itemHelper.IsBlocked(neighborIndex))
					{
						if (neighbor.isPortal)
						{
							// The climbable item travels through the portal the opposite way, with
							// direction -1.
							MoveThroughPortal(neighborItem, neighborIndex, index, -1);
						}
						else
						{
							MoveItemTo(neighborItem, index, settings.climberMoveAnimationDuration);
						}
						success = true;
					}
					else if (forceClimb)
					{
						// Crushing clears the stack and leaves an empty item at the climber's old
						// cell; there is no swap.
						DestroyItemStack(index, item, neighborIndex);
						success = true;
					}
					if (success)
					{
						if (neighbor.isPortal)
						{
							MoveThroughPortal(item, index, neighborIndex, 1);
						}
						else
						{
							MoveItemTo(item, neighborIndex, settings.climberMoveAnimationDuration);
						}
						AddClimbItemEvent(item, neighbor.direction);

						// Both items are marked as moved, so neither climbs again in this run.
						itemsMoved.Add(item);
						itemsMoved.Add(neighborItem);
						break;
					}
				}

				// Lose conditions are checked on both the items and fields layers. A successful
				// climb breaks out before this check.
				var itemField = board.GetItemAt(LayerId.Fields, neighborIndex);
				if (neighborItem.HasComponent(CId.ClimberLoseCondition) || itemField.HasComponent(CId.ClimberLoseCondition))
				{
					countOffLimitNeighbors++;
				}
			}

			return new HandleClimpUpResult {didClimb = success, didReachTheTop = countOffLimitNeighbors == neighbors.Count};
		}

		/// <summary>
		/// Builds a four-step path. The item lifts direction units on y at the start, reappears
		/// direction units before the end, then settles on the target.
		/// </summary>
		private void MoveThroughPortal(Entity item, int startIndex, int targetIndex, int direction)
		{
			var path = item.EnsureComponent<MovePath>(CId.MovePath);
			var startPos = board.GetScreenPos(startIndex);
			var endPos = board.GetScreenPos(targetIndex);
			path.AddStep(startPos, 0, BoardNeighbors.NONE);
			path.AddStep(startPos + new Vector2(0f, direction), settings.climberMoveAnimationDuration / 2f, BoardNeighbors.NORTH);
			path.AddStep(endPos - new Vector2(0f, direction), settings.climberMoveAnimationDuration / 2f, BoardNeighbors.NONE);
			path.AddStep(endPos, settings.climberMoveAnimationDuration, BoardNeighbors.NORTH);
			
			var boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
			item.EnsureComponent<ScreenPosition>(CId.ScreenPosition);
			item.EnsureComponent(CId.UpdateScreenPosition);

			// Board placement is updated only when the target index is in range.
			if (targetIndex >= 0 && targetIndex < board.count)
			{
				boardPosition.index = targetIndex;
				board.SetItemAt(boardPosition.layerId, item, targetIndex);
			}
		}

		private void DestroyItemStack(int index, Entity item, int neighborIndex)
		{
			var stackItems = board.GetItemsAt(neighborIndex);
			for (var i = 0; i < stackItems.Count; i++)
			{
				var stackItem = stackItems[i];
				if (stackItem.HasComponent(CId.Hitpoints))
				{
					var hitpointsStart = stackItem.GetComponent<Hitpoints>(CId.Hitpoints).amount;
					// Registers the full starting hit points as objective progress, because the
					// item is destroyed outright.
					stackItem.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount = hitpointsStart;
					stackItem.EnsureComponent<Damage>(CId.Damage).destroy = true;
					scoreItemHits.Dispatch(stackItem);
					// Removed without spawning a replacement. The view is kept, and dissolveItem
					// is dispatched next.
					removeAndScore.Dispatch(stackItem, new RemoveAndScoreItem.Options{ removeView = false, spawnItem = false });
					dissolveItem.Dispatch(stackItem);
					AddRemoveHitpointsItemEvent(item, stackItem, hitpointsStart);
				}
				else if (stackItem.HasComponent(CId.Droppable))
				{
					removeAndScore.Dispatch(stackItem, new RemoveAndScoreItem.Options{ removeView = false, spawnItem = false });
					dissolveItem.Dispatch(stackItem);
				}
			}

			// Fills the climber's old cell with a fresh empty item, because the climber then moves
			// up into the crushed cell instead of swapping.
			var emptyItem = itemCache.CreateEntity();
			itemFactory.InitEmptyItem(emptyItem, index, LayerId.Items);
			board.SetItemAt(LayerId.Items, emptyItem, index);
		}

		private static void AddRemoveHitpointsItemEvent(Entity item, Entity stackItem, int hitpointsStart)
		{
			var itemEvents = stackItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event {id = ItemEventId.HitpointsChanged};
			itemEvent.options["hitpointsStart"] = hitpointsStart;
			itemEvent.options["hitpoints"] = 0;
			// Delayed by the climber's base delay, not the stack item's.
			itemEvent.AddBaseDelay(item);
			itemEvents.events.Add(itemEvent);
		}

		private void AddClimbItemEvent(Entity item, int direction)
		{
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event {id = ItemEventId.Climb};
			itemEvent.options["direction"] = direction;
			itemEvents.events.Add(itemEvent);
		}
		
		/// <summary>
		/// Reuses an existing Moving component and only retargets it, keeping its start cell and
		/// duration.
		/// </summary>
		private void MoveItemTo(Entity item, int targetIndex, float duration)
		{
			var position = item.GetComponent<BoardPosition>(CId.BoardPosition);
			Moving moving;
			if (item.HasComponent(CId.Moving))
			{
				moving = item.GetComponent<Moving>(CId.Moving);
			}
			else
			{
				moving = item.AddComponent<Moving>(CId.Moving);
				moving.startX = board.GetGridX(position.index);
				moving.startY = board.GetGridY(position.index);
				moving.duration = duration;
			}
			moving.targetIndex = targetIndex;
			item.EnsureComponent<ScreenPosition>(CId.ScreenPosition);
			item.EnsureComponent(CId.UpdateScreenPosition);

			if (targetIndex >= 0 && targetIndex < board.count)
			{
				position.index = targetIndex;
				board.SetItemAt(position.layerId, item, targetIndex);
			}
		}
	}
}
