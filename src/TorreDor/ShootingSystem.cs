/*
 * Base for systems whose shots damage board cells. Shoot notifies bosses of every affected cell,
 * optionally hits the origin cell, and hits each affected cell through the collateral path. Each
 * hit goes through CollectHittableItems, which decides which stacked items in a cell it reaches,
 * and HitItem, which turns one hit into components and queued item events for other systems to act
 * on. The remaining helpers give subclasses direction collection on the board, blocked-path
 * effects and count-down events.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public abstract class ShootingSystem : Hex4System
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public HitAllLayersSignal hitAllLayers { get; set; }

		[Inject]
		public HitCollateralSignal hitCollateral { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IAnimationHelper animationHelper { get; set; }

		[Inject]
		public HitBossSignal hitBoss { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound_Game passiveSkillDataPerGame { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public AddMovesSignal addMoves { get; set; }

		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public AddMovesFlyUISignal addMovesFlyUI { get; set; }

		[Inject]
		public ActivateElementBottleHitSignal activateElementBottleHit { get; set; }

		// 横に飛ぶ弾による破壊
		protected void Shoot(int index, IList<int> affectedIndices, bool hitOriginalPosition = true)
		{
			passiveSkillDataPerGame.UpdateBombFlag();

			// 当たったボスを攻撃します
			hitBoss.Dispatch(affectedIndices, affectedIndices.Count, true);

			// Only the origin cell is hit without the collateral delay check; both calls in Shoot
			// pass destroy as false.
			if (hitOriginalPosition)
			{
				this.HitAllLayers(index, false);
			}

            for (int index2 = 0; index2 < affectedIndices.Count; index2++)
            {
                int currentAffectedIndex = affectedIndices[index2];
                HitCollateralAllLayers(currentAffectedIndex, false);
            }
        }

		public void HitCollateralAllLayers(int index, bool destroy)
		{
			IList<Entity> boardItems = this.CollectHittableItems(index, destroy);
			for (int index2 = 0; index2 < boardItems.Count; index2++)
			{
				Entity entity = boardItems[index2];
				HitCollateral(entity, destroy);
            }
        }

		protected void HitCollateral(Entity item, bool destroy)
		{
			// Items with CollateralDelay are not damaged now. They get a Triggered event carrying
			// their base delay and the Triggered component, and AutoMerging is prevented, instead
			// of going through Hit.
			if (item.HasComponent(CId.CollateralDelay))
			{
				var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
				itemEvent.AddBaseDelay(item);
				itemEvents.events.Add(itemEvent);

				item.EnsureComponent(CId.Triggered);
				item.PreventComponent(CId.AutoMerging);
			}
			else
			{
				this.Hit(item, destroy);
			}
		}

		public void HitAllLayers(int index, bool destroy)
		{
			IList<Entity> boardItems = this.CollectHittableItems(index, destroy);
			for (int index2 = 0; index2 < boardItems.Count; index2++)
			{
				Entity entity = boardItems[index2];
				this.Hit(entity, destroy);
			}
		}

		protected void Hit(Entity item, bool destroy)
		{
			this.HitItem(item, destroy);
		}

		public void HitItem(Entity item, bool destroy)
		{
			// One-shot activation needs both markers and no Activated component yet. Removing
			// ToActivateOnceOnHit means a later hit falls through to the other branches instead of
			// activating again, and an item taking this branch gets no Damage from this hit.
			if (item.HasComponent(CId.ActivateOnceOnHit) && item.HasComponent(CId.ToActivateOnceOnHit) && !item.HasComponent(CId.Activated))
			{
				var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent = new ItemEvents.Event { id = ItemEventId.Activated };
				itemEvents.events.Add(itemEvent);

				item.RemoveComponent(CId.ToActivateOnceOnHit);

                Activated activated = item.EnsureComponent<Activated>(CId.Activated);

				if (item.HasComponent(CId.CountDownRainbow))
				{
					activated.color = item.GetComponent<CountDownRainbow>(CId.CountDownRainbow).color;
				}

				ItemType type = item.GetComponent<ItemType>(CId.ItemType);
            }
			else if (item.HasComponent(CId.Hitpoints))
			{
				// OR-ing keeps destroy true if an earlier hit in the same pass already asked for
				// destruction.
				item.EnsureComponent<Damage>(CId.Damage).destroy |= destroy;
			}

			if (item.HasComponent(CId.TriggerWhenHit))
			{
				var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
				itemEvent.AddBaseDelay(item);
				itemEvents.events.Add(itemEvent);

				item.EnsureComponent(CId.Triggered);
			}

			// 現在のアイテム種別が{IceCream}の場合
			if (item.HasComponent(CId.ItemType) && item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.IceCream)
			{
				// The event carries the hitpoints minus one, so 3 becomes 2; the Hitpoints
				// component itself is not changed here.
				int _num = item.GetComponent<Hitpoints>(CId.Hitpoints).amount - 1;

				var _options = new Dictionary<string, object>();
				_options.Add("icecream", _num);

				var itemEvents1 = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent1 = new ItemEvents.Event { id = ItemEventId.IceCream, options = _options };
				itemEvents1.events.Add(itemEvent1);
			}

			// 現在のコンポーネント状態が{ElementBottle}の場合
			if (item.HasComponent(CId.ElementBottle))
			{
				var comp = item.GetComponent<ElementBottleComponent>(CId.ElementBottle);
				// 未起動の場合
				if (!comp.active)
				{
                    // Each hit while the bottle is inactive is counted and dispatches the signal.
                    // With originHits 3, hits 1 and 2 queue ElementBottleHit events, and hit 3
                    // queues one and activates the bottle; a count above originHits only activates
                    // it.
                    comp.currentHits++;
                    activateElementBottleHit.Dispatch();

                    // 現在ビンの打撃が規定値以下であれば
                    if (comp.currentHits <= comp.originHits)
                    {
                        var _options = new Dictionary<string, object>();
						_options.Add("element_bottle", comp);

						var itemEvents1 = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
						var itemEvent1 = new ItemEvents.Event { id = ItemEventId.ElementBottleHit, options = _options };
						itemEvents1.events.Add(itemEvent1);

						// 打撃数が規定値に達したら有効化する
						if (comp.currentHits == comp.originHits)
                        {
							comp.active = true;
                        }
                    }
                    else
                    {
                        // 現在のビン打撃数が元の瓶の打撃数を超える場合、瓶を有効化するだけです
                        comp.active = true;
                    }
                }
			}

			// 現在のコンポーネント状態が{CountDownAddMoves}の場合
			if (item.HasComponent(CId.CountDownAddMoves))
			{
				var annie = item.GetComponent<CountDownAddMoves>(CId.CountDownAddMoves);
				// Any hit activates it, whatever else the item holds.
				annie.active = true;
			}

			// 現在のコンポーネント状態が{TwiceHitBox}の場合
			if (item.HasComponent(CId.TwiceHitBox))
			{
				var twiceHitBox = item.GetComponent<TwiceHitBox>(CId.TwiceHitBox);
				// 未起動の場合
				if (!twiceHitBox.active)
				{
					// The count drops by one per hit while the box is inactive, and the new value
					// goes into the CountDown event. Reaching zero or below activates the box, so
					// a count of 2 needs two hits.
					twiceHitBox.count--;
					// カウントダウン数値アニメーションイベントを追加する
					var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
					var itemEvent = new ItemEvents.Event { id = ItemEventId.CountDown };
					itemEvents.events.Add(itemEvent);
					itemEvent.options["count_down"] = twiceHitBox.count;

					if (twiceHitBox.count <= 0)
					{
						// 有効化フラグを設定する
						twiceHitBox.active = true;
					}
				}
			}
		}

		private IList<Entity> CollectHittableItems(int index, bool destroy)
		{
			var boardItems = new List<Entity>();
			IList<Entity> boardItemsAt = board.GetItemsAt(index);

			// Walks the cell's items from the end of the list toward the start. Each item is added
			// before the stop checks, so a stopping item is itself hit.
			for (int i = boardItemsAt.Count - 1; i >= 0; i--)
			{
				Entity entity = boardItemsAt[i];
				boardItems.Add(entity);

				var playSound = entity.GetComponent<PlaySound>(CId.PlaySoundAtLayerHit);
				if (playSound != null)
				{
					var audioId = playSound.audioId;
				}

				if (destroy)
				{
					// In destroy mode, a DestroyStopping item discards everything collected, so
					// nothing at this cell is hit. DestroyStoppingLowerLayer keeps what was
					// collected and stops. The continue skips the HitStopping check.
					if (entity.HasComponent(CId.DestroyStopping))
					{
						boardItems.Clear();
						break;
					}
					else if (entity.HasComponent(CId.DestroyStoppingLowerLayer))
                    {
						break;
                    }
					continue;
				}
				else if (entity.HasComponent(CId.HitStopping))
				{
					// Outside destroy mode, only HitStopping ends the walk.
					break;
				}
			}

			return boardItems;
		}

		protected int GetDirection(int index, int fromIndex)
		{
			// The arguments are swapped, so the board is asked for the direction from fromIndex
			// toward index.
			return board.GetDirection(fromIndex, index);
		}

		protected void CollectIndices(int start, int direction, Dictionary<int, int> indices, bool startItemCanBlockForwardCollection = false)
		{
			// Only the forward ray can be blocked by the start item; the opposite ray always
			// passes false, and both rays fill the same dictionary.
			board.CollectInDirection(start, direction, indices, startItemCanBlockForwardCollection);

			int opposite = BoardNeighbors.OPPOSITE_OF(direction);
			board.CollectInDirection(start, opposite, indices, false);
		}

		protected void AddBlockDirectionEffect(int index, int direction)
		{
			int gridIndex = this.board.BlockIndexOnDirection(index, direction, false);
			if (gridIndex > 0)
			{
				// The delay grows with distance to the blocking cell: 3 cells at a
				// bulletAnimationDelay of 0.1 gives 0.3 seconds, which becomes that item's event
				// base delay.
				float seconds = (float)board.GetDistance(index, gridIndex) * settings.bulletAnimationDelay;
				Entity item = board.GetItemAt(LayerId.Items, gridIndex);
				item.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay = seconds;
				item.EnsureComponent<Bullet_Dissolve>(CId.Bullet_Hit).direction = direction;
			}
		}

		protected void AddExcludeDirs(ItemEvents.Event itemEvent, int index, int direction, int offset = 0)
		{
			var dirs = new List<int>();
			board.AddBlockDirs(index, direction, dirs);
			// The offset selects the options key for the blocked directions; any offset other than
			// -1, 0 or 1 leaves the event unchanged.
			if (offset == 0)
            {
				itemEvent.options["ex_direction"] = dirs;
				return;
            }

			if (offset == -1)
            {
				itemEvent.options["ex_direction_m_1"] = dirs;
				return;
            }

			if (offset == 1)
            {
				itemEvent.options["ex_direction_p_1"] = dirs;
				return;
            }
		}

		protected void AddCountDownEvent(Entity item, int roundCount)
        {
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event { id = ItemEventId.CountDown };
			itemEvents.events.Add(itemEvent);
			itemEvent.options["count_down"] = roundCount;
		}
	}
}
