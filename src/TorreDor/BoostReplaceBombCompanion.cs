/*
 * Places a skill bomb on the activated cell through the base placement flow.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceBombCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitSkillBomb(item, index);
		}
	}
}
