/*
 * After the magneto animation ends, dispatches the combo search-and-dissolve with true, resuming
 * board resolution.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class HandleMagnetoAnimationDone : Command
	{
		[Inject]public FindAndDissolveCombosSignal findAndDissolveCombos { get; set; }

		public override void Execute()
		{
			findAndDissolveCombos.Dispatch(true);
		}
	}
}
