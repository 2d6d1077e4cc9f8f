/*
 * Gives every board cell its touch area: one AddTouchColliderSignal per index with the cell's
 * screen position, which BoardMediator hands to the board view. Taps and drags on the view come
 * back as these indices. The invisible cells of the last row get one too; the input commands
 * decide what a touch there does.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class AddTouches : Command
    {
        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public AddTouchColliderSignal addTouchCollider { get; set; }

        public override void Execute()
        {
            foreach (int index in board.allIndices)
            {
                Vector2 position = board.GetScreenPos(index);
                addTouchCollider.Dispatch(position.x, position.y, index);
            }
        }
    }
}
