/*
 * Places a rainbow special on the activated cell through the base placement flow.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceRainBombCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitRainbow(item, index);
		}
	}
}
