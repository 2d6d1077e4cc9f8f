/*
 * At move end, after the base logic runs, lifts the companion's color exclusion once it has no
 * moves left. It then resets the color to None so later calls do nothing.
 */
namespace TorreDor
{
	class MoveEndColorLimiterCompanionByAvatar : MoveEndCompanion
	{
		[Inject]
		public IRound round { get; set; }

		override public void Execute()
		{
			base.Execute();
			if(companion.remainingMoves == 0 && companion.currentColor != ColorId.None)
			{
				round.RemoveExcludeColor(companion.currentColor);
				companion.currentColor = ColorId.None;
			}
		}
	}
}
