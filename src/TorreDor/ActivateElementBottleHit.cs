/*
 * Credits one ElementBottle to the objectives each time the command executes.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateElementBottleHit : Command
	{
		[Inject]
		public IObjectives objectives { get; set; }

		public override void Execute ()
		{
			objectives.AddType (ItemTypeId.ElementBottle, 1);
		}
	}
}
