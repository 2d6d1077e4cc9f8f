/*
 * Turns entities chosen by FindRandomItemWithComponent into dormant skill bombs instead of using
 * the activated cell. Each one gets a DelayMovesShooting countdown of 3 and is redrawn with the
 * red_droid sprite. It also loses its swap, eat, activation, merge, shooting, dissolve and
 * collateral components, which BoostPostSwapBombCompanion restores when the countdown ends.
 */
using Entitas;
namespace TorreDor {
    public class BoostReplaceBombCompanion_RS : BoostPlaceSpecialCompanion
    {
		/// <summary>
		/// Ignores index and skips the base SetItemAt, passing no entity, because InitSpecial finds
		/// its own targets.
		/// </summary>
		protected override void AddSpecial(int index)
		{
            this.InitSpecial(null, 0);
		}

		protected override void InitSpecial(Entity _item, int index)
		{
            var items = board.FindRandomItemWithComponent(LayerId.Items, 3);
            // remainingMoves matches the countdown of 3 and is set only when at least one entity
            // was found.
            if (items.Count > 0)
            {
                this.companion.remainingMoves = 3;
            }
            foreach(int key in items.Keys)
            {
                // Dictionary keys are the board indices the entities are initialized at.
                var raucherItem = items[key];
                this.itemFactory.InitSkillBomb(raucherItem, key);
                var delayMovesShooting = raucherItem.AddComponent<DelayMovesShooting>(CId.DelayMovesShooting);
                delayMovesShooting.deltaMoves = 3;
                raucherItem.RemoveComponent(CId.Swappable);
                raucherItem.RemoveComponent(CId.AlwaysSwappable);
                raucherItem.RemoveComponent(CId.Eatable);
                raucherItem.RemoveComponent(CId.Activatable);
                raucherItem.RemoveComponent(CId.AutoMerging);
                raucherItem.RemoveComponent(CId.BulletShooting);
                raucherItem.RemoveComponent(CId.Dissolvable);
                raucherItem.RemoveComponent(CId.CollateralDelay);
                var boardItmeLayer = raucherItem.EnsureComponent<BoardItemLayer>(CId.BoardItemLayer);
				boardItmeLayer.id = LayerId.Items;
				boardItmeLayer.spriteId = "red_droid"; 
				boardItmeLayer.color = null;
				boardItmeLayer.cullingLayer = 0;
				raucherItem.EnsureComponent(CId.UpdateLayer);
			}
    	}
	}
}
