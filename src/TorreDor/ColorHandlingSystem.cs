/*
 * Base class for the color-driven activations, sharing the board and the all-layers hit signal. It
 * provides a hit on the item's own cell and reads the color from the item's Activated component.
 * It also offers a helper that writes a delay onto every non-empty item at a set of cells, and one
 * that queues a countdown event.
 */
using System;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public abstract class ColorHandlingSystem : Hex4System
	{
		private class IndexDistance
		{
			public int index;

			public float distance;
		}

		[Inject]
		public HitAllLayersSignal hitAllLayers { get; set; }
		[Inject]
		public IBoard board { get; set; }

		protected void HitItem(Entity item)
		{
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
			// Hits every layer at the item's own cell, with the flag passed as false.
			hitAllLayers.Dispatch(index, false);
		}

		protected ColorId GetColorId(Entity item)
		{
			return item.GetComponent<Activated>(CId.Activated).color;
		}

		/// <summary>
		/// Sets the same delay on each item at each given index, under the component id supplied by
		/// the caller, skipping entities marked Empty; the delay is returned unchanged.
		/// </summary>
		protected float AddAnimationDelay(List<int> affectedIndices, float delay, int delayComponent)
		{
			int i = 0;
			for (int count = affectedIndices.Count; i < count; i++)
			{
				int index = affectedIndices[i];
				IList<Entity> itemsAt = board.GetItemsAt(index);
				int j = 0;
				for (int itemCount = itemsAt.Count; j < itemCount; j++)
				{
					Entity entity = itemsAt[j];
					if (!entity.HasComponent(CId.Empty))
					{
						entity.EnsureComponent<Delay>(delayComponent).delay = delay;
					}
				}
			}
			return delay;
		}

		private List<int> SortIndices(List<int> indices)
		{
			List<IndexDistance> indexDistances = new List<IndexDistance>();
			int i = 0;
			for (int count = indices.Count; i < count; i++)
			{
				int boardIndex = indices[i];
				IndexDistance indexDistance = new IndexDistance
				{
					index = boardIndex,
					distance = board.GetDistance(0, boardIndex)
				};
				indexDistances.Add(indexDistance);
			}
			indexDistances.Sort((IndexDistance a, IndexDistance b) => a.distance.CompareTo(b.distance));
			int j = 0;
			for (int distanceCount = indexDistances.Count; j < distanceCount; j++)
			{
				IndexDistance indexDistance = indexDistances[j];
				indices[j] = indexDistance.index;
			}
			return indices;
		}

		/// <summary>
		/// Queues a CountDown event carrying the remaining round count under the key "count_down";
		/// ColorSolvingSystem passes the count after decrementing it.
		/// </summary>
		protected void AddCountDownEvent(Entity item, int roundCount)
		{
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event countDownEvent = new ItemEvents.Event
			{
				id = ItemEventId.CountDown
			};
			itemEvents.events.Add(countDownEvent);
			countDownEvent.options["count_down"] = roundCount;
		}
	}
}
