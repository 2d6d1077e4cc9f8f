/*
 * Holds the plain companion commands: activation marks the companion activated and enters item
 * handling, the move-end command does nothing, and post-swap keeps its base behavior.
 */
using Entitas;
using strange.extensions.command.impl;
using Object = UnityEngine.Object;

namespace TorreDor
{
	public class ActivateDefaultCompanion : ActivateCompanion
	{
		public override void Execute()
		{
			ActivatedCompanion();
			EnterHandleItemsPhase();
		}
	}

	internal class MoveEndDefaultCompanion : Command
	{
		public override void Execute()
		{
		}
	}

	internal class PostSwapDefaultCompanion : PostSwapCompanion
	{
	}
}
