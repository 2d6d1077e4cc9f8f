/*
 * Fires an activated star bomb. It shoots along three direction values and their opposites from
 * the item's cell, gives each hit cell's item a bullet direction, runs the shared Shoot logic,
 * schedules the bullet animation, and queues the item's own Activated event and sound. Stone and
 * count-down variants re-arm by keeping StarShooting and dropping Damage and Activated, so they
 * stay on the board until their count runs out.
 */
using Entitas;
using System.Collections.Generic;

namespace TorreDor
{
	public class StarShootingSystem : ShootingSystem
	{
		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

		[Inject]
		public IObjectives objectives { set; get; }

		protected override int[] GetTypeIds()
		{
			return new int[] { CId.BoardPosition, CId.StarShooting, CId.Activated };
		}

		protected override void Process(Entity item)
		{
			// StarShooting is removed first and re-added only for variants that stay armed; a
			// stone bomb always re-arms and counts toward its objective.
			item.RemoveComponent(CId.StarShooting);

			if (this.itemHelper.IsStoneBomb (item)) {
				item.AddComponent (CId.StarShooting);

				ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
				this.objectives.AddType(itemType.id, 1);
			} else if (this.itemHelper.IsCountDownStoneBomb(item)) {
				RoundCount comp = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				// With roundCount 2, the event shows 1 and the bomb re-arms. The next firing shows
				// 0, sets hitpoints to 0 and makes the bomb Dissolvable.
				comp.roundCount--;
				AddCountDownEvent(item, comp.roundCount);

				if (comp.roundCount > 0) {
					item.AddComponent (CId.StarShooting);
				} else {
					item.EnsureComponent<Hitpoints>(CId.Hitpoints).amount = 0;
					item.AddComponent(CId.Dissolvable);
				}
			} else if (this.itemHelper.IsCountDownBomb(item)) {
				RoundCount comp = item.GetComponent<RoundCount>(CId.CountDownBomb);
				comp.roundCount--;
				AddCountDownEvent(item, comp.roundCount);
				if (comp.roundCount > 0) {
					item.AddComponent (CId.StarShooting);
				} else {
					item.AddComponent(CId.Dissolvable);
				}
			}

			int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;

			Dictionary<int, int> affectedIndices = new Dictionary<int, int>();
			// Each of the three direction values is collected both ways into one dictionary keyed
			// by cell index.
			for (int direction = 0; direction < 3; direction++)
			{
				// 引用する必要がある方向のIndex値を生成する
				this.CollectIndices(index, direction, affectedIndices, false);

				// 最初にアイテムと爆発の方向をチェックしてください.爆発方向とアイテムの間にブロックが有る場合表示時に弾道矢印の終点に表示する
				this.AddBlockDirectionEffect(index, direction);
			}

			List<int> affectedIndicesList = new List<int>(affectedIndices.Keys);
			float baseDelay = 0f;
			if (item.HasComponent(CId.ItemEventsBaseDelay))
			{
				baseDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
			}

			for (int bulletIndex = 0; bulletIndex < affectedIndicesList.Count; bulletIndex++)
			{
				// 弾道矢印のゴール位置の方向とチェックが必要な方向に従って指定された方向を得る
				Dictionary<int, int> tmpBulletLocationDir = affectedIndices;
				int affectedIndex = affectedIndicesList[bulletIndex];

				// The value CollectIndices stored for this cell becomes its Bullet_Activated
				// direction.
				this.board.GetItemAt(LayerId.Items, affectedIndex).EnsureComponent<Bullet_Dissolve>(CId.Bullet_Activated).direction = tmpBulletLocationDir[affectedIndex];
            }

			Shoot(index, affectedIndicesList, true);

			animationHelper.AddDelayedAnimation(index, affectedIndicesList, settings.bulletAnimationDelay, baseDelay);

			// 銃器フレームアニメーション/音声
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event { id = ItemEventId.Activated };
			itemEvent.options["directions"] = new int[] {BoardNeighbors.NORTH_WEST, BoardNeighbors.NORTH, BoardNeighbors.NORTH_EAST};
			itemEvent.delay = baseDelay;

			// 弾頭移動経路ブロックをオフセットするかどうか
			var dirs = new List<int>();

			// 左上
			board.AddBlockDirs(index, BoardNeighbors.NORTH_WEST, dirs);
			// 右上
			board.AddBlockDirs(index, BoardNeighbors.NORTH_EAST, dirs);
			// 上
			board.AddBlockDirs(index, BoardNeighbors.NORTH, dirs);
			itemEvent.options["ex_direction"] = dirs;

			itemEvents.events.Add(itemEvent);

			var playSound = item.AddComponent<PlaySound>(CId.PlaySound);
			playSound.audioId = AudioId.Bulletstar;
			playSound.delay = baseDelay;

			// Damage with destroy set is added for every bomb, then removed below for the items
			// that must stay.
			item.EnsureComponent<Damage>(CId.Damage).destroy = true;

			if (this.itemHelper.IsStoneBomb (item)) {
				// 爆弾を発射しても、アイテムは残ります
				item.RemoveComponent (CId.Damage);
				item.RemoveComponent (CId.Activated);
			} else if(this.itemHelper.IsCountDownStoneBomb(item)) {
				RoundCount comp = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
				// roundCount was already decremented above, so 0 here means this was the last
				// firing, and Damage is kept so the item is destroyed.
				if (comp.roundCount > 0) {
					// カウントダウン中はアイテムを残す
					item.RemoveComponent (CId.Damage);
					item.RemoveComponent (CId.Activated);
				} else {
					item.RemoveComponent (CId.Activated);
				}
			} else if(this.itemHelper.IsCountDownBomb(item)) {
				RoundCount comp = item.GetComponent<RoundCount>(CId.CountDownBomb);
				if (comp.roundCount > 0) {
					// カウントダウン中はアイテムを残す
					item.RemoveComponent (CId.Damage);
					item.RemoveComponent (CId.Activated);
				} else {
					item.RemoveComponent (CId.Activated);
				}
			}

			// コンパニオン使用による追加計上の場合
			if (item.HasComponent(CId.Companion_Skill_Add)) {
				// The companion flag is updated once per firing, and the marker is removed so it
				// is not counted again.
				passiveSkillDataPerRound_Game.UpdateCompanionFlag();

				item.RemoveComponent(CId.Companion_Skill_Add);
			}
		}
	}
}
