/*
 * Moves entities along their Moving component each tick and flags them for a screen refresh. Start
 * and target are grid positions converted to screen coordinates. When the move finishes, the item
 * snaps to the target, or back to its start when returnBack is set. It then takes the next queued
 * move, or ends with an optional bounce event and sound.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
	public class UpdatePositionSystem : Hex4System
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ITimeTicker timeTicker { set; get; }

		protected override int[] GetTypeIds()
		{
			return new int[] {CId.Moving, CId.ScreenPosition};
		}

		protected override void Process(Entity item)
		{
			Moving moving = item.GetComponent<Moving>(CId.Moving);
			// The delay is used up before any movement; while it stays positive, the position is
			// left alone and no refresh is flagged.
			moving.delay -= timeTicker.delta;
			if (moving.delay > 0f)
			{
				return;
			}

			ScreenPosition screenPosition = item.GetComponent<ScreenPosition>(CId.ScreenPosition);
			int targetIndex = moving.targetIndex;
			moving.elapsed += (float)timeTicker.delta;
			float targetScreenX = board.GetScreenX(board.GetGridX(targetIndex));
			float targetScreenY = board.GetScreenY(board.GetGridY(targetIndex), board.GetGridX(targetIndex));
			if (moving.elapsed >= moving.duration)
			{
				if (!moving.returnBack)
				{
					screenPosition.x = targetScreenX;
					screenPosition.y = targetScreenY;
				}
				else
				{
					screenPosition.x = board.GetScreenX(moving.startX);
					screenPosition.y = board.GetScreenY(moving.startY, moving.startX);
				}

				if (item.HasComponent(CId.MovingQueue))
				{
					MovingQueue movingQueue = item.GetComponent<MovingQueue>(CId.MovingQueue);
					// The next queued Moving replaces the finished one, and the queue component is
					// dropped once it is empty.
					item.ReplaceComponent(CId.Moving, movingQueue.queue.Dequeue());
					if (movingQueue.queue.Count == 0)
					{
						item.RemoveComponent(CId.MovingQueue);
					}
				}
				else
				{
					item.RemoveComponent(CId.Moving);
					if (item.HasComponent(CId.Bounce))
					{
						var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
						var itemEvent = new ItemEvents.Event { id = ItemEventId.Bounce };
						itemEvents.events.Add(itemEvent);
						item.AddComponent<PlaySound>(CId.PlaySound).audioId = AudioId.Trickling;

						item.RemoveComponent(CId.Bounce);
					}
				}
			}
			else
			{
				screenPosition.x = GetPos(board.GetScreenX(moving.startX), targetScreenX, moving);
				screenPosition.y = GetPos(board.GetScreenY(moving.startY, moving.startX), targetScreenY, moving);
			}

			item.EnsureComponent(CId.UpdateScreenPosition);
		}

		private float GetPos(float origin, float target, Moving movingItem)
		{
			float change = target - origin;
			float value;
			if (!movingItem.returnBack)
			{
				// The easing returns an offset between 0 and change, which is added to origin. For
				// example, origin 100, target 160 and half the duration elapsed on a linear easing
				// give 130.
				value = movingItem.equation((float)movingItem.elapsed, (float)movingItem.duration, 0f, change);
			}
			else
			{
				value = movingItem.LinearHalfReturn((float)movingItem.elapsed, (float)movingItem.duration, 0f, change, 0.5f);
			}
			return origin + value;
		}
	}
}
