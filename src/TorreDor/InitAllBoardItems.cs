/*
 * Dispatches item stack creation for every board index in turn, then dispatches the magnet respawn
 * signal once.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class InitAllBoardItems : Command
    {
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public AddNewItemStackSignal addNewItemStack { get; set; }

		[Inject]
		public RespawnMagnetsSignal respawnMagnets { get; set; }

		/// <summary>
		/// With a board.count of 4, indices 0 to 3 are dispatched. A count of 0 dispatches no
		/// stacks, but the magnet respawn signal is still sent.
		/// </summary>
		public override void Execute()
        {
			// Add item stack objects for index.
			for (var i = 0; i < board.count; i++)
            {
				addNewItemStack.Dispatch(i);
			}

            respawnMagnets.Dispatch();
        }
    }
}
