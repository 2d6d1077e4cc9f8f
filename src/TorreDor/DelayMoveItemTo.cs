/*
 * Schedules an animated move of one item toward a target index, queuing it behind any move already
 * playing, and updates the board slot at once when the target lies on the board.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
	public class DelayMoveItemTo : Command {
		[Inject]
		public Entity item { get; set; }

		[Inject]
		public int targetIndex { get; set; }

		[Inject]
		public IMoveTime moveTime { get; set; }

		[Inject]
		public bool shouldBounce { get; set; }

		[Inject]
		public IBoard board { get; set; }

		public override void Execute() {
			var boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
			var moving = new Moving();
			moving.targetIndex = targetIndex;
			moving.startX = board.GetGridX(boardPosition.index);
			moving.startY = board.GetGridY(boardPosition.index);
			moving.duration = moveTime.duration;
			moving.delay = moveTime.delay;

			// An item that is already moving gets the new move appended to its MovingQueue rather
			// than having its running move overwritten.
			if (item.HasComponent(CId.Moving)) {
				MovingQueue movingQueue = item.EnsureComponent<MovingQueue>(CId.MovingQueue);
                movingQueue.queue.Enqueue(moving);
			} else {
                item.AddComponent(CId.Moving, moving);
            }

			if (shouldBounce) {
				item.EnsureComponent(CId.Bounce);
			}

			item.EnsureComponent<ScreenPosition>(CId.ScreenPosition);
			item.EnsureComponent(CId.UpdateScreenPosition);

			// The start was read from the old index above, so a later queued move starts where
			// this one ends; targets outside the board only animate and leave the board slot
			// unchanged.
			if (targetIndex >= 0 && targetIndex < board.count) {
				boardPosition.index = targetIndex;
				board.SetItemAt(boardPosition.layerId, item, targetIndex, false);
			}
		}
	}
}
