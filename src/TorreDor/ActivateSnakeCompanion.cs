/*
 * Sends a snake from the activated cell along a random path of adjacent eatable cells. Execute
 * builds the path one step at a time and calls EatItem at each cell, so that cell's hits are
 * delayed until the snake arrives. It then creates a snake item whose Activated event carries the
 * path for playback. The walk ends after settings.snakeMaxSteps steps, or earlier when no uneaten,
 * reachable eatable neighbor remains.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor 
{
	public class ActivateSnakeCompanion : ActivateCompanion
	{
		[Inject] public IEntityCache entityCache { get; set; }
		[Inject] public InitItemSignal initItem { get; set; }
		[Inject] public ISettings settings { get; set; }
		[Inject] public HitItemSignal hitItem { get; set; }
		[Inject] public IItemHelper itemHelper { get; set; }

		public override void Execute()
		{
			// The start cell must hold an eatable item and be free of stop-destroying and cover
			// constraints; otherwise the companion is not used.
			if (!board.GetItemAt(LayerId.Items, activatedIndex).HasComponent(CId.Eatable) ||
				itemHelper.IsStopDestroying(activatedIndex) || itemHelper.IsCoverConstrain(activatedIndex)) return;
			skillType = CompanionTypeId.Snake;
			int currentIndex = activatedIndex;//目前所在位置

			List<MoveStep> path = new List<MoveStep>();

			int maxSteps = settings.snakeMaxSteps;
			EatItem(currentIndex, 0);//吃果果
			path.Add(new MoveStep { targetPosition = board.GetScreenPos(currentIndex), targetTime = 0, direction = BoardNeighbors.NONE });
			List<int> eatenIndices = new List<int>();//已经吃过的
			eatenIndices.Add(currentIndex);
			//循环获得路径
			for (int i = 0; i < maxSteps; i++)
			{
				List<int> neighbours = new List<int>(board.GetNeighborIndices(currentIndex));
				// Neighbors are removed from the end so RemoveAt keeps earlier positions valid. A
				// neighbor stays only if it is eatable, unconstrained and not separated by a block
				// edge.
				for (int j = neighbours.Count - 1; j >= 0; j--)
				{
					if (!board.GetItemAt(LayerId.Items, neighbours[j]).HasComponent(CId.Eatable) || itemHelper.IsStopDestroying(neighbours[j])||
						itemHelper.IsCoverConstrain(neighbours[j]) || board.HaveBlockEdge(currentIndex, neighbours[j]))
					{
						neighbours.RemoveAt(j);
					}
				}
				if (neighbours.Count == 0)
				{
					break;
				}
				int randomIndex = SeededRandom.NextInt(neighbours.Count);//四周随机预计命中的
				int nextIndex = neighbours[randomIndex];
				// Already eaten picks are dropped and a new random pick is drawn, until an uneaten
				// neighbor is found or the list is empty; in the empty case the check below ends
				// the walk.
				while (eatenIndices.Contains(nextIndex))
				{
					neighbours.Remove(nextIndex);
					if (neighbours.Count <= 0)
					{
						break;
					}
					randomIndex = SeededRandom.NextInt(neighbours.Count);
					nextIndex = neighbours[randomIndex];
				}
				if (eatenIndices.Contains(nextIndex))//已经吃过，寄
				{
					break;
				}
				Vector2 nextPos = board.GetScreenPos(nextIndex);//屏幕坐标
				// Step i arrives at (i + 1) times snakeStepDelay; with a delay of 0.2, the third
				// step lands at 0.6.
				float targetTime = (i + 1) * settings.snakeStepDelay;
				int direction = board.GetDirection(currentIndex, nextIndex);
				path.Add(new MoveStep { targetPosition = nextPos, targetTime = targetTime, direction = direction });
				currentIndex = nextIndex;
				eatenIndices.Add(nextIndex);
				EatItem(currentIndex, targetTime);
			}
			eatenIndices.Clear();
			CreateSnakeItem(activatedIndex, path);
			ActivatedCompanion();
			EnterHandleItemsPhase();
		}

		private void CreateSnakeItem(int index, List<MoveStep> path)
		{
			Entity snake = entityCache.CreateEntity();
			initItem.Dispatch(snake, "n", index, new InitItemOptionsVO { initFromLevelData = false });
			snake.AddComponent(CId.Recycle);
			ItemEvents itemEvents = snake.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event event_ = new ItemEvents.Event { id = ItemEventId.Activated };
			event_.options["path"] = path;
			itemEvents.events.Add(event_);
		}

		void EatItem(int boardIndex, float targetTime)
		{
			// Removing Eatable marks the cell as used, so later path steps reject it. The base
			// delay on every entity at the cell makes their events wait for the snake. Items with
			// CollateralDelay are triggered through a queued event and barred from auto merging.
			// All other items get destroying hits on the covers, items and fields layers.
			Entity item = board.GetItemAt(LayerId.Items, boardIndex);
			item.RemoveComponent(CId.Eatable);

			IList<Entity> entities = board.GetItemsAt(boardIndex);

			foreach (var entity in entities)
			{
				entity.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay = targetTime;
			}

			if (item.HasComponent(CId.CollateralDelay))
			{
				ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				ItemEvents.Event event_ = new ItemEvents.Event
				{
					id = ItemEventId.Triggered
				};
				event_.AddBaseDelay(item);
				itemEvents.events.Add(event_);
				item.EnsureComponent(CId.Triggered);
				item.PreventComponent(CId.AutoMerging);
			}
			else
			{
				Entity cover_ = board.GetItemAt(LayerId.Covers, boardIndex);
				HitLayer(LayerId.Covers, boardIndex, targetTime, true);
				HitLayer(LayerId.Items, boardIndex, targetTime, true);
				HitLayer(LayerId.Fields, boardIndex, targetTime, true);
			}

		}

		void HitLayer(LayerId layer, int boardIndex, float targetTime, bool destroy)
		{
			Entity item = board.GetItemAt(layer, boardIndex);
			hitItem.Dispatch(item, destroy);
		}
	}
}
