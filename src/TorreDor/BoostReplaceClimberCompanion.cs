/*
 * Places a climber of a random round color on the activated cell and marks it with HelpClimber.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceClimberCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			ColorId randomColor = round.GetRandomColor(false);
			itemFactory.InitClimber(item, index, randomColor);
			item.EnsureComponent(CId.HelpClimber);
		}
	}
}
