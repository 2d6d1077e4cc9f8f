/*
 * Turns the activated cell's item into a dormant bullet with a DelayMovesShooting countdown of 3
 * and sets the companion's remainingMoves to 3. The bullet is redrawn with the red_droid sprite.
 * Its swap, eat, activation, merge, shooting, dissolve and collateral components are removed until
 * BoostPostSwapBombCompanion restores them.
 */
using Entitas;
namespace TorreDor {
	public class BoostReplaceLineCompanion_S : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitBullet(item, index);
			var delayMovesShooting = item.AddComponent<DelayMovesShooting>(CId.DelayMovesShooting);
			delayMovesShooting.deltaMoves = 3;
			this.companion.remainingMoves = 3;
			var boardItmeLayer = item.EnsureComponent<BoardItemLayer>(CId.BoardItemLayer);
			boardItmeLayer.id = LayerId.Items;
			boardItmeLayer.spriteId = "red_droid"; 
			boardItmeLayer.color = null;
			boardItmeLayer.cullingLayer = 0;
			item.EnsureComponent(CId.UpdateLayer);
			item.RemoveComponent(CId.Swappable);
			item.RemoveComponent(CId.AlwaysSwappable);
			item.RemoveComponent(CId.Eatable);
			item.RemoveComponent(CId.Activatable);
			item.RemoveComponent(CId.AutoMerging);
			item.RemoveComponent(CId.BulletShooting);
			item.RemoveComponent(CId.Dissolvable);
			item.RemoveComponent(CId.CollateralDelay);
		}
	}
}
