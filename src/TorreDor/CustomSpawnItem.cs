/*
 * Replaces the item at a cell with one picked by weighted chance from a named spawning set. Gem
 * types keep the source item's colour and may add a caged or tape cover, a creator field, a cannon
 * gem or a climber. Any other type is built through the generic item-init signal and can queue
 * extra cannon gems when the source was marked to become active. Every spawned entity copies the
 * source's companion-skill tag, inherits its base view delay and registers an objective amount of
 * zero.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class CustomSpawnItem : Command
	{
		[Inject]
		public int index { get; set; }

		[Inject]
		public Entitas.Entity item { get; set; }

		[Inject]
		public string spawningSetName { get; set; }

		[Inject]
		public IEntityCache repo { get; set; }

		[Inject]
		public InitItemSignal initItem { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IGameConfig gameConfig { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IEntityCache entityCache { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

		public override void Execute()
		{
			var spawningSet = gameConfig.GetSpawiningSet(spawningSetName);
			var isCompanionSkillAdd = item.HasComponent(CId.Companion_Skill_Add);
			var isTobeActive = item.HasComponent(CId.TobeActive);
			// Nothing is spawned when the set is missing or empty, or when the roll matches no
			// item.
			if (spawningSet != null && spawningSet.items.Count > 0)
			{
				var spawningItem = GetSpawningItem(spawningSet);
				if (spawningItem != null)
				{
					// This may be null; AddDelay then leaves the new entities' view timing
					// unchanged.
					var itemDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay);
					if (spawningItem.type == "#")
					{
						var gemItem = repo.CreateEntity();
						itemFactory.InitNormalGem(gemItem, index, item.GetComponent<ItemColor>(CId.ItemColor).id);
						AddDelay(gemItem, itemDelay);
						board.SetItemAt(LayerId.Items, gemItem, index);
						if (isCompanionSkillAdd)
						{
							gemItem.EnsureComponent(CId.Companion_Skill_Add);
						}

						// A cover marked NotBeReplacedBySpawnItem stays in place, so the gem is
						// placed without the new cage.
						var notBeReplacedBySpawnItem = board.GetItemAt(LayerId.Covers, index).HasComponent(CId.NotBeReplacedBySpawnItem);
						if (!notBeReplacedBySpawnItem)
						{
							var coverItem = repo.CreateEntity();
							bool dissolveAtToggle = false;
							itemFactory.InitCagedCover(coverItem, index, dissolveAtToggle, spawningItem.hitpoints);
							AddDelay(coverItem, itemDelay);
							board.SetItemAt(LayerId.Covers, coverItem, index);
							coverItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
							if (isCompanionSkillAdd)
							{
								coverItem.EnsureComponent(CId.Companion_Skill_Add);
							}
						}
					}
					else if (spawningItem.type == "J")
					{
						var gemItem = repo.CreateEntity();
						itemFactory.InitNormalGem(gemItem, index, item.GetComponent<ItemColor>(CId.ItemColor).id);
						AddDelay(gemItem, itemDelay);
						board.SetItemAt(LayerId.Items, gemItem, index);
						if (isCompanionSkillAdd)
						{
							gemItem.EnsureComponent(CId.Companion_Skill_Add);
						}

						var notBeReplacedBySpawnItem = board.GetItemAt(LayerId.Covers, index).HasComponent(CId.NotBeReplacedBySpawnItem);
						if (!notBeReplacedBySpawnItem)
						{
							var coverItem = repo.CreateEntity();
							bool dissolveAtToggle = false;
							itemFactory.InitTapeCover(coverItem, index, dissolveAtToggle, spawningItem.hitpoints);
							AddDelay(coverItem, itemDelay);
							board.SetItemAt(LayerId.Covers, coverItem, index);
							coverItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
							if (isCompanionSkillAdd)
							{
								coverItem.EnsureComponent(CId.Companion_Skill_Add);
							}
						}
					}
					else if (spawningItem.type == "CC")
					{
						var gemItem = repo.CreateEntity();
						// CC places an empty item and converts the cell's existing field entity
						// into a creator field instead of creating a new entity; no
						// companion-skill tag is added here.
						itemFactory.InitEmptyItem(gemItem, index, LayerId.Items);
						AddDelay(gemItem, itemDelay);
						board.SetItemAt(LayerId.Items, gemItem, index);
						var coverItem = board.GetItemAt(LayerId.Fields, index);
						itemFactory.InitCreatorFields(coverItem, index, false, spawningItem.hitpoints);
						AddDelay(coverItem, itemDelay);
						coverItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
					}
					else if(spawningItem.type == "g")
					{
						var gemItem = repo.CreateEntity();
						itemFactory.InitCannonGem(gemItem, index, item.GetComponent<ItemColor>(CId.ItemColor).id, 7);
						AddDelay(gemItem, itemDelay);
						board.SetItemAt(LayerId.Items, gemItem, index);
						gemItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
						if (isCompanionSkillAdd)
						{
							gemItem.EnsureComponent(CId.Companion_Skill_Add);
						}
					}
					else if(spawningItem.type == "c")
					{
						var gemItem = repo.CreateEntity();
						itemFactory.InitClimber(gemItem, index, item.GetComponent<ItemColor>(CId.ItemColor).id);
						AddDelay(gemItem, itemDelay);
						board.SetItemAt(LayerId.Items, gemItem, index);
						gemItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
						if (isCompanionSkillAdd)
						{
							gemItem.EnsureComponent(CId.Companion_Skill_Add);
						}
					}
					else
					{
						var newItem = repo.CreateEntity();
						var itemOptions = new InitItemOptionsVO {hitpoints = spawningItem.hitpoints, initFromLevelData = false};
						initItem.Dispatch(newItem,spawningItem.type, index, itemOptions);
						AddDelay(newItem, itemDelay);
						board.SetItemAt(LayerId.Items, newItem, index);
						newItem.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
						if (isCompanionSkillAdd)
						{
							newItem.EnsureComponent(CId.Companion_Skill_Add);
						}
						// For an activated source, up to three different cells are drawn from the
						// valid ones, each removed after it is drawn; with only two valid cells,
						// two cannon gems are made. Each cannon is built at the move-start cell
						// and waits for the turn end before replacing.
						if (isTobeActive)
						{
							newItem.AddComponent<Activated>(CId.Activated);
							var normalEneites = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
							var allValidIndices = new List<int>();
							GetNormalGems(normalEneites, allValidIndices);
							var spawnTimes = 3;
							for(int spawn=0; spawn < spawnTimes; spawn++)
							{
								if(allValidIndices.Count > 0)
								{
									// Unity's integer Random.Range excludes the upper bound, so
									// every entry in the list can be drawn.
									var spawnIndex = allValidIndices[Random.Range(0, allValidIndices.Count)];
									allValidIndices.Remove(spawnIndex);
									var cannoEntitiy = entityCache.CreateEntity();
									itemFactory.InitEmptyItem(cannoEntitiy, 0, LayerId.Items);
									itemFactory.InitCannonGem(cannoEntitiy, GetMoveStartIndex(), item.GetComponent<ItemColor>(CId.ItemColor).id, 7);
									cannoEntitiy.AddComponent(CId.Companion_Skill_Add);
									cannoEntitiy.AddComponent<WaitForEndTurnToReplace>(CId.WaitForEndTurnToReplace).replaceIndex = 101;
								}
							}
						}

						// Only this generic branch plays the set item's companion animation, and
						// only when one is named.
						if (!string.IsNullOrEmpty(spawningItem.animation))
						{
							setCompanionCharacterAnimation.Dispatch(spawningItem.animation, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Board index of grid cell (3, 14), used as the start index for the queued cannon gems.
		/// </summary>
		protected int GetMoveStartIndex()
		{
			return board.GetIndex(3, 14);
		}

		/// <summary>
		/// Collects the indices of eatable, coloured, positioned items that are neither
		/// stop-destroying nor no-change-colour and whose cover-layer entity has item type None. A
		/// cell with no cover entity or no ItemType is skipped.
		/// </summary>
		protected void GetNormalGems(IEnumerable<Entitas.Entity> normalEneites, List<int> allValidIndices)
		{
			
			foreach (var i in normalEneites)
			{
				var pos = i.GetComponent<BoardPosition>(CId.BoardPosition);
				if(pos != null && i.HasComponent(CId.Eatable) && i.HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(pos.index) && !itemHelper.IsNoChangeColor(pos.index))
				{
					ItemType itemType = null;
					
					var itemLayer = board.GetItemAt(LayerId.Covers, pos.index);
					if(itemLayer != null)
						itemType = itemLayer.GetComponent<ItemType>(CId.ItemType);
					
					if(itemType != null && itemType.id == TileTypes.None)
						allValidIndices.Add(pos.index);
				}
			}

		}

		/// <summary>
		/// With a positive delay, immediate view creation is replaced by a delayed one that counts
		/// down that delay; a null or non-positive delay leaves the entity unchanged.
		/// </summary>
		static void AddDelay(Entitas.Entity item, Delay delayComponent)
		{
			if (delayComponent != null && delayComponent.delay > 0)
			{
				item.RemoveComponent(CId.AddItemView);
				item.AddComponent<DelayedAddItemView>(CId.DelayedAddItemView).timeLeft = delayComponent.delay;
			}
		}

		/// <summary>
		/// Rolls against the last item's accumulated probability and returns the first item whose
		/// running total exceeds the roll. For example, totals of 10, 30 and 60 with a roll of 25
		/// select the second item. A roll not below the last total returns null.
		/// </summary>
		static GameConfig.SpawingItem GetSpawningItem(GameConfig.SpawingSet spawningSet)
		{
			var randomNumber = SeededRandom.NextInt(spawningSet.items[spawningSet.items.Count - 1].accumulatedProbability);
            GameConfig.SpawingItem spawningItem = null;
            foreach (var setItem in spawningSet.items)
            {
                if (randomNumber < setItem.accumulatedProbability)
                {
                    spawningItem = setItem;
                    break;
                }
            }
            return spawningItem;
		}
	}
}
