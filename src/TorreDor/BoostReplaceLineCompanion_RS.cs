/*
 * Turns entities chosen by FindRandomItemWithComponent into dormant bullets instead of using the
 * activated cell. Each one gets a DelayMovesShooting countdown of 3 and is redrawn with the
 * red_droid sprite. It also loses its swap, eat, activation, merge, shooting, dissolve and
 * collateral components, which BoostPostSwapBombCompanion restores when the countdown ends.
 */
using Entitas;
namespace TorreDor {
    public class BoostReplaceLineCompanion_RS : BoostPlaceSpecialCompanion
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
            var items = board.FindRandomItemWithComponent(LayerId.Items, 4);
            // remainingMoves matches the countdown of 3 and is set only when at least one entity
            // was found.
            if (items.Count > 0)
            {
                this.companion.remainingMoves = 3;
            }
            foreach(int key in items.Keys)
            {
                var bullet = items[key];
                this.itemFactory.InitBullet(bullet, key);
                var delayMovesShooting = bullet.AddComponent<DelayMovesShooting>(CId.DelayMovesShooting);
                delayMovesShooting.deltaMoves = 3;
                bullet.RemoveComponent(CId.Swappable);
                bullet.RemoveComponent(CId.AlwaysSwappable);
                bullet.RemoveComponent(CId.Eatable);
                bullet.RemoveComponent(CId.Activatable);
                bullet.RemoveComponent(CId.AutoMerging);
                bullet.RemoveComponent(CId.BulletShooting);
                bullet.RemoveComponent(CId.Dissolvable);
                bullet.RemoveComponent(CId.CollateralDelay);
                var boardItmeLayer = bullet.EnsureComponent<BoardItemLayer>(CId.BoardItemLayer);
				boardItmeLayer.id = LayerId.Items;
				boardItmeLayer.spriteId = "red_droid"; 
				boardItmeLayer.color = null;
				boardItmeLayer.cullingLayer = 0;
				bullet.EnsureComponent(CId.UpdateLayer);
			}
    	}
	}
}
