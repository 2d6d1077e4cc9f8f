/*
 * Command whose Execute body is empty, so running it changes no board state.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class CleanUpScrollingDown : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public DissolveItemSignal dissolveItem { get; set; }

		public override void Execute()
		{
		}
	}
}
