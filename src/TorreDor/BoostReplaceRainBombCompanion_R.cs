/*
 * Turns the entities returned by FindRandomItemWithComponent into rainbow specials at their board
 * indices instead of the activated cell. No countdown or remainingMoves is set.
 */
using Entitas;
namespace TorreDor {
    public class BoostReplaceRainBombCompanion_R : BoostPlaceSpecialCompanion
    {
		/// <summary>
		/// Passes no entity because InitSpecial finds its own targets.
		/// </summary>
		protected override void AddSpecial(int index)
		{
            this.InitSpecial(null, 0);
		}

		protected override void InitSpecial(Entity item, int index)
		{
            var items = board.FindRandomItemWithComponent(LayerId.Items, 1);
            foreach(int key in items.Keys)
            {
                var raucherItem = items[key];
                this.itemFactory.InitRainbow(raucherItem, key);
            }
    	}
	}
}
