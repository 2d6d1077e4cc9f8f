/*
 * Places a cross-line skill special on the activated cell through the base placement flow.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceCrossLineCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitSkillCrossLine(item, index);
		}
	}
}
