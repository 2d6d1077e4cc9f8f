/*
 * Sets up a move of an item to a target index and updates its board position at once. The Moving
 * record starts from the item's current grid coordinates. If the item is already moving, the new
 * move is queued in MovingQueue instead. Screen-position components are ensured so the view
 * follows.
 */
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class MoveItemTo : Command
	{
		[Inject]
		public Entitas.Entity item { get; set; }

		[Inject]
		public int targetIndex { get; set; }

		[Inject]
		public float duration { get; set; }

		[Inject]
		public bool shouldBounce { get; set; }

		[Inject]
		public IBoard board { get; set; }

		override public void Execute()
		{
			BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);

			var moving = new Moving
			{
				targetIndex = targetIndex,
				startX = board.GetGridX(boardPosition.index),
				startY = board.GetGridY(boardPosition.index),
				duration = duration
			};

			if(item.HasComponent(CId.Moving))
			{
				item.EnsureComponent<MovingQueue>(CId.MovingQueue).queue.Enqueue(moving);
			}
			else
			{
				item.AddComponent(CId.Moving, moving);
			}

			if(shouldBounce)
			{
				item.EnsureComponent(CId.Bounce);
			}
			item.EnsureComponent<ScreenPosition>(CId.ScreenPosition);
			item.EnsureComponent(CId.UpdateScreenPosition);

			// The board slot and BoardPosition change before the move plays, so a queued second
			// move starts from the first move's target. A target outside 0 to count-1 only sets up
			// the move.
			if(targetIndex >= 0 && targetIndex < board.count)
			{
				boardPosition.index = targetIndex;
				board.SetItemAt(boardPosition.layerId, item, targetIndex);
			}
		}
	}
}
