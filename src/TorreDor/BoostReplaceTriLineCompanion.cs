/*
 * Places a bullet bomb on the activated cell through the base placement flow.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceTriLineCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitBulletBomb(item, index);
		}
	}
}
