/*
 * Fills in the missing entry direction of pipe fields marked UpdatePipe and queues an Update view
 * event with both directions. A start pipe walks its whole chain along each pipe's toDirection. An
 * end or middle pipe finds its predecessor as the neighbor whose exit points at it, and a middle
 * pipe also sets its successor's entry. A negative direction counts as not yet known, and
 * AddInitViewEvent clears the UpdatePipe marker, so each marked pipe emits one event.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class UpdatePipeDataSystem : Hex4System
	{
		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public IBoard board { get; set; }

		protected override int[] GetTypeIds()
		{
			return new int[] { CId.UpdatePipe };
		}

		private int GetPrePipeIndex(int index)
		{
			Entity preItem = null;
			// Returns the first neighbor on the Fields layer whose pipe exit leads into index, or
			// -1 when no neighbor does.
			IList<int> indices = board.GetNeighborIndices(index);
			for (int i = 0; i < indices.Count; i++)
			{
				preItem = board.GetItemAt(LayerId.Fields, indices[i]);
				if (preItem.HasComponent(CId.Pipe))
				{
					PipeType preData = preItem.GetComponent<PipeType>(CId.Pipe);
					if (board.GetNeighborIndex(preData.index, preData.toDirection) == index)
                    {
						return indices[i];
					}
				}
			}

			return -1;
		}

		protected override void Process(Entity item)
		{
			PipeType data = item.GetComponent<PipeType>(CId.Pipe);
			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;

			// 始点
			if ((int)PIPE_TYPE_ENUM.LINE_START == data.pipeType)
			{
				List<int> indexList = new List<int>();

				indexList.Add(index);

				int location = board.GetNeighborIndex(index, data.toDirection);

				AddInitViewEvent(item);

				int nextIndex = location;
				// Caps the walk at 1000 steps, so a chain that leads back into itself logs and
				// stops instead of running forever.
				int times = 1000;
				int nCount = 0;
				PipeType preData = null;
				Entity preItem = null;
				while (nextIndex >= 0)
                {
					nCount++;
					if (nCount >= times)
                    {
						Debug.Log("Pipe Error index = " + nextIndex );
						return;
                    }
					preItem = board.GetItemAt(LayerId.Fields, nextIndex);
					preData = preItem.GetComponent<PipeType>(CId.Pipe);

					// A field without PipeType ends the walk early and leaves the rest of the
					// chain unvisited.
					if (preData == null)
                    {
						return;
                    }
					
					int preIndex = indexList[indexList.Count - 1];
					location = board.GetNeighborIndex(nextIndex, preData.toDirection);

					// The entry direction points from this pipe back to the previous index in the
					// list.
					preData.fromDirection = board.GetDirection(preData.index, preIndex);

					indexList.Add(nextIndex);
					AddInitViewEvent(preItem);

					if ((int)PIPE_TYPE_ENUM.LINE_END == preData.pipeType)
					{
						nextIndex = -1;
					}
					else
                    {
						nextIndex = location;
					}

				}

				return;
			}

			if ((int)PIPE_TYPE_ENUM.LINE_END == data.pipeType)
            {
				// Skipped when both directions are already set.
				if (data.fromDirection >= 0 && data.toDirection >= 0)
                {
					return;
                }

				List<int> indexList = new List<int>();

				indexList.Add(index);

				int preIndex = GetPrePipeIndex(index);

				int direction = board.GetDirection(index, preIndex);

				data.fromDirection = direction;
				AddInitViewEvent(item);

				return;
            }

			if ((int)PIPE_TYPE_ENUM.MIDDLE == data.pipeType)
			{
				if (data.fromDirection >= 0 && data.toDirection >= 0)
				{
					return;
				}

				int location = board.GetNeighborIndex(index, data.toDirection);
				int preIndex = GetPrePipeIndex(index);

				if (preIndex >= 0)
					data.fromDirection = board.GetDirection(index, preIndex);

				// The Update event is queued only once both directions are known and the marker is
				// still present, so a pipe that already emitted is not sent again.
				if (data.fromDirection >= 0 && data.toDirection >= 0 && item.HasComponent(CId.UpdatePipe))
				{
					AddInitViewEvent(item);
				}

				Entity preItem = board.GetItemAt(LayerId.Fields, location);
				PipeType preData = preItem.GetComponent<PipeType>(CId.Pipe);
				if (preData == null)
					return;
				// The successor's entry is set to point back at this pipe even if the successor
				// was not marked, but its event is queued only when it is marked.
				preData.fromDirection = board.GetDirection(location, index);

				if (preData.fromDirection >= 0 && preData.toDirection >= 0 && preItem.HasComponent(CId.UpdatePipe))
				{
					AddInitViewEvent(preItem);
				}
				return;
			}
		}

		private void AddInitViewEvent(Entity fieldItem)
        {
			fieldItem.RemoveComponent(CId.UpdatePipe);
			PipeType data = fieldItem.GetComponent<PipeType>(CId.Pipe);
			var itemEvents = fieldItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event { id = ItemEventId.Update };
			itemEvent.options["fromeDir"] = data.fromDirection;
			itemEvent.options["toDir"] = data.toDirection;
			itemEvents.events.Add(itemEvent);
		}
	}
}
