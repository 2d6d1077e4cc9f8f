/*
 * Places a bullet on the activated cell through the base placement flow.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceLineCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitBullet(item, index);
		}
	}
}
