/*
 * Marks the cells a companion or boost cannot target and covers each one with an input-blocking
 * tutorial overlay. Both commands first build a baseline list of untargetable cells from the item,
 * cover and field layers. A per-type switch then removes cells the type may still hit, adds extra
 * cells, or replaces the list. Finally FadeOutUntouchableItems places the overlays.
 * BoostMarkCompanionTargets switches on the injected boost type. MarkCompanionTargets switches on
 * the level's companion type and gates its baseline on the current skill.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class BoostMarkCompanionTargets : Command
	{
		[Inject] public BoostType boostType { get; set; }
		[Inject] public ICompanion companion { get; set; }
		[Inject] public IBoard board { get; set; }
		[Inject] public IItemHelper itemHelper { get; set; }
		[Inject] public IItemFactory itemFactory { get; set; }
		[Inject] public IEntityCache repo { get; set; }

		/// <summary>
		/// Items comes first so the invisible-item rule runs before the cover and field checks for
		/// the same cell.
		/// </summary>
		private readonly List<LayerId> _layers = new List<LayerId> {LayerId.Items, LayerId.Covers, LayerId.Fields};

		/// <summary>
		/// Boost types not named in the switch keep the baseline list unchanged. TileClear discards
		/// the baseline and uses its own scan.
		/// </summary>
		public override void Execute()
		{
			List<int> untouchableIndicies = GetUntargetableIndicies();
			switch (boostType)
			{
				case BoostType.ColorChanger:
					AddItemOfColor(companion.currentColor, untouchableIndicies);
					break;
				case BoostType.ColorCollect:
				case BoostType.ColorLimiter:
					RemoveCoverdGems(untouchableIndicies);
					break;
				case BoostType.S_ActivateForceBomb:
				case BoostType.S_ActivateForceRowBullet:
					RemoveHitpointsGems(untouchableIndicies);
					break;
				case BoostType.TileClear:
					untouchableIndicies = GetTileClearUntargetableIndicies();
					RemoveHitpointsGemsAddBoss(untouchableIndicies);
					break;
			}

			FadeOutUntouchableItems(untouchableIndicies);
		}

		/// <summary>
		/// Same scan as the baseline, with one difference for an invisible item over a visible
		/// field. If that field has Hitpoints, the break ends the cell's layer loop without adding
		/// it, so its cover and field are never checked and the cell stays targetable.
		/// </summary>
		private List<int> GetTileClearUntargetableIndicies()
		{
			var indices = new List<int>();
			for (int i = 0; i < board.count; i++)
			{
				foreach (LayerId layerIndex in _layers)
				{
					var item = board.GetItemAt(layerIndex, i);
					if (item.HasComponent(CId.UntargetableByCompanion) && !item.HasComponent(CId.Invisible))
					{
						indices.Add(i);
						break;
					}

					// An invisible item makes its cell untargetable when the field below has a
					// view. This is decided before Covers and Fields are inspected.
					if (layerIndex == LayerId.Items)
					{
						if (item.HasComponent(CId.Invisible))
						{
							var fieldItem = board.GetItemAt(LayerId.Fields, i);
							if ((fieldItem != null) && fieldItem.HasComponent(CId.ViewComponent))
							{
								if (fieldItem.HasComponent(CId.Hitpoints))
								{
									break;
								}
								indices.Add(i);
								break;
							}

						}
					}
				}
			}

			return indices;
		}

		/// <summary>
		/// The break after each add ensures a cell enters the list at most once, whichever layer
		/// triggered it.
		/// </summary>
		private List<int> GetUntargetableIndicies()
		{
			var indices = new List<int>();
			for (int i = 0; i < board.count; i++)
			{
				foreach (LayerId layerIndex in _layers)
				{
					var item = board.GetItemAt(layerIndex, i);
					if (item.HasComponent(CId.UntargetableByCompanion) && !item.HasComponent(CId.Invisible))
					{
						indices.Add(i);
						break;
					}

					if (layerIndex == LayerId.Items)
					{
						if (item.HasComponent(CId.Invisible))
						{
							var fieldItem = board.GetItemAt(LayerId.Fields, i);
							if ((fieldItem != null) && fieldItem.HasComponent(CId.ViewComponent))
							{
								indices.Add(i);
								break;
							}
						}
					}
				}
			}

			return indices;
		}

		/// <summary>
		/// The comparison reads companion.currentColor rather than the color argument. The Contains
		/// check keeps each index unique.
		/// </summary>
		private void AddItemOfColor(ColorId color, List<int> untouchableIndicies)
		{
			for (int i = 0; i < board.count; i++)
			{
				Entity item = board.GetItemAt(LayerId.Items, i);
				if (!untouchableIndicies.Contains(i) && item.HasComponent(CId.ItemColor) 
				                                     && item.GetComponent<ItemColor>(CId.ItemColor).id == companion.currentColor)
				{
					untouchableIndicies.Add(i);
				}
			}
		}

		/// <summary>
		/// Walks backwards so removals never shift entries still to be visited. A cell is freed
		/// only when its cover alone is untargetable, the item is visible, and IsStopDestroying is
		/// false.
		/// </summary>
		private void RemoveCoverdGems(List<int> untouchableIndicies)
		{
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					Entity cover = board.GetItemAt(LayerId.Covers, i);

					if (!item.HasComponent(CId.UntargetableByCompanion) && cover.HasComponent(CId.UntargetableByCompanion) && !item.HasComponent(CId.Invisible))
					{
						untouchableIndicies.Remove(i);
					}
				}
			}
		}

		/// <summary>
		/// Cells holding Hitpoints or Boss items are freed. Question and Stone items are put back
		/// even after being freed, so they stay marked. Re-added indices are appended behind the
		/// backward cursor and are not visited again. Only cells already in the list are
		/// considered.
		/// </summary>
		private void RemoveHitpointsGemsAddBoss(List<int> untouchableIndicies)
		{
			var ignoreCovers = new List<ItemTypeId> {ItemTypeId.Question, ItemTypeId.Stone};
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i) && !itemHelper.IsStopDestroying(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					if (item.HasComponent(CId.Hitpoints))
					{
						untouchableIndicies.Remove(i);
					}

					ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
					if ((itemType != null) && itemType.id == ItemTypeId.Boss)
					{
						untouchableIndicies.Remove(i);
					}

					if (itemType != null && ignoreCovers.Contains(itemType.id) && !untouchableIndicies.Contains(i))
					{
						untouchableIndicies.Add(i);
					}
				}
			}
		}

		/// <summary>
		/// Frees every listed cell whose item has Hitpoints, unless IsStopDestroying holds for it.
		/// </summary>
		private void RemoveHitpointsGems(List<int> untouchableIndicies)
		{
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					Entity cover = board.GetItemAt(LayerId.Covers, i);
					if (item.HasComponent(CId.Hitpoints))
					{
						untouchableIndicies.Remove(i);
					}
				}
			}
		}

		/// <summary>
		/// The overlay position comes from the item's BoardPosition, so every listed item needs
		/// that component. A tutorial-layer entity with the None component is replaced by a new
		/// entity placed on that cell before InitTutorial. ResetCompanionTargets later strips
		/// InputBlocking from tutorial entities that carry Opacity.
		/// </summary>
		private void FadeOutUntouchableItems(List<int> untouchableIndicies)
		{
			for (int i = 0; i < untouchableIndicies.Count; i++)
			{
				int boardIndex = board.GetItemAt(LayerId.Items, untouchableIndicies[i]).GetComponent<BoardPosition>(CId.BoardPosition).index;
				var fadingItem = board.GetItemAt(LayerId.Tutorial, boardIndex);
				if (fadingItem.HasComponent(CId.None))
				{
					fadingItem = repo.CreateEntity();
					board.SetItemAt(LayerId.Tutorial, fadingItem, boardIndex, false);
				}
				itemFactory.InitTutorial(fadingItem, "O", boardIndex);
				fadingItem.EnsureComponent(CId.InputBlocking);
			}
		}
	}

	/// <summary>
	/// Companion-driven variant whose adjustments depend on level.companionType and whose baseline
	/// depends on the current skill's selection value.
	/// </summary>
	public class MarkCompanionTargets : Command
	{
		[Inject] public ILevel level { get; set; }
		[Inject] public ICompanion companion { get; set; }
		[Inject] public IBoard board { get; set; }
		[Inject] public IItemHelper itemHelper { get; set; }
		[Inject] public IItemFactory itemFactory { get; set; }
		[Inject] public IEntityCache repo { get; set; }
		[Inject] public ISkillDic skillDic { get; set; }

		private readonly List<LayerId> _layers = new List<LayerId> {LayerId.Items, LayerId.Covers, LayerId.Fields};

		/// <summary>
		/// Companion types missing from the switch keep the baseline list.
		/// </summary>
		public override void Execute()
		{
			List<int> untouchableIndicies = GetUntargetableIndicies();

			switch (level.companionType)
			{
				case CompanionTypeId.ColorChanger:
					AddItemOfColor(companion.currentColor, untouchableIndicies);
					break;
				case CompanionTypeId.ColorCollect:
					RemoveCoverdGemsAndQuestion(untouchableIndicies);
					break;
				case CompanionTypeId.ColorLimiter:
					RemoveCoverdGems(untouchableIndicies);
					break;
				case CompanionTypeId.S_ActivateForceBomb:
				case CompanionTypeId.S_ActivateForceRowBullet:
					RemoveHitpointsGems(untouchableIndicies);
					break;
				// Rocket types ignore the baseline and mark only stop-destroying cells that are
				// not empty fields.
				case CompanionTypeId.S_ActivateRocket:
				case CompanionTypeId.S_ActivateForceRocket:
				case CompanionTypeId.S_ActivateForceRocket_5:
					untouchableIndicies.Clear();
					untouchableIndicies = GetStopDestroyingIndex();
					break;
				case CompanionTypeId.Snake:
				case CompanionTypeId.Snake_Up_Down:
				case CompanionTypeId.S_ActivateSuperBlackHole:
				case CompanionTypeId.S_Christmas_Snake:
					RemoveCoverdGems(untouchableIndicies);
					break;
				case CompanionTypeId.S_ReplaceRoundBlueGem:
				case CompanionTypeId.S_ReplaceColumnBlueGem:
					RemoveKeyLock(untouchableIndicies);
					break;
				case CompanionTypeId.S_ActivateCannon_R:
				case CompanionTypeId.S_BombBoss:
				case CompanionTypeId.S_ReplaceQuestion:
				case CompanionTypeId.S_ReplaceChar:
				case CompanionTypeId.S_ReplacePumpkinBox:
					// These types use the scan that does not depend on the skill selection, so
					// their marks appear even when selection is zero or below.
					untouchableIndicies = GetNormalUntargetableIndicies();
					break;
				case CompanionTypeId.S_ReplaceCountDonwStoneBomb:
					Add_Pipe_Switcher_Portrait(untouchableIndicies);
					break;
				case CompanionTypeId.S_ReplaceColorSpawnAddMove:
					AddItemOfColorSkill(companion.skillAvatarColor, untouchableIndicies);
					break;
			}

			FadeOutUntouchableItems(untouchableIndicies);
		}

		/// <summary>
		/// Scans the whole board, so the result is in ascending index order.
		/// </summary>
		private List<int> GetStopDestroyingIndex()
		{
			var indices = new List<int>();
			for (int i = 0; i < board.count; i++)
			{
				if (itemHelper.IsStopDestroying(i) && !itemHelper.IsEmptyField(i))
				{
					indices.Add(i);
				}
			}

			return indices;
		}

		/// <summary>
		/// When the current skill's selection is zero or below, both adds are skipped by
		/// `continue`, which moves on to the next layer. The result is then always an empty list.
		/// The skill is looked up fresh each run from companion.skillID.
		/// </summary>
		private List<int> GetUntargetableIndicies()
		{
			int skillID = companion.skillID;
			ISkill currentSkill = skillDic.getSkillByID(skillID);
			
			var indices = new List<int>();
			for (int i = 0; i < board.count; i++)
			{
				foreach (LayerId layerIndex in _layers)
				{
					var item = board.GetItemAt(layerIndex, i);
					if (item.HasComponent(CId.UntargetableByCompanion) && !item.HasComponent(CId.Invisible))
					{
						if (currentSkill.selection <= 0) continue;
						indices.Add(i);
						break;
					}

					if (layerIndex == LayerId.Items)
					{
						if (item.HasComponent(CId.Invisible))
						{
							var fieldItem = board.GetItemAt(LayerId.Fields, i);
							if ((fieldItem != null) && fieldItem.HasComponent(CId.ViewComponent))
							{
								if(currentSkill.selection <= 0) continue;
								indices.Add(i);
								break;
							}
						}
					}
				}
			}

			return indices;
		}

		/// <summary>
		/// Same three-layer rule as the baseline scan, but without the selection gate.
		/// </summary>
		private List<int> GetNormalUntargetableIndicies()
		{
			var indices = new List<int>();
			for (int i = 0; i < board.count; i++)
			{
				foreach (LayerId layerIndex in _layers)
				{
					var item = board.GetItemAt(layerIndex, i);
					if (item.HasComponent(CId.UntargetableByCompanion) && !item.HasComponent(CId.Invisible))
					{
						indices.Add(i);
						break;
					}

					if (layerIndex == LayerId.Items)
					{
						if (item.HasComponent(CId.Invisible))
						{
							var fieldItem = board.GetItemAt(LayerId.Fields, i);
							if ((fieldItem != null) && fieldItem.HasComponent(CId.ViewComponent)) 
							{
								indices.Add(i);
								break;
							}
						}
					}
				}
			}

			return indices;
		}

		private void AddItemOfColor(ColorId color, List<int> untouchableIndicies)
		{
			for (int i = 0; i < board.count; i++)
			{
				Entity item = board.GetItemAt(LayerId.Items, i);
				if (!untouchableIndicies.Contains(i) && item.HasComponent(CId.ItemColor) 
				                                     && item.GetComponent<ItemColor>(CId.ItemColor).id == companion.currentColor)
				{
					untouchableIndicies.Add(i);
				}
			}
		}

		/// <summary>
		/// Unlike AddItemOfColor, this compares against the color argument, which is the skill
		/// avatar color.
		/// </summary>
		private void AddItemOfColorSkill(ColorId color, List<int> untouchableIndicies)
		{
			for (int i = 0; i < board.count; i++)
			{
				Entity item = board.GetItemAt(LayerId.Items, i);
				if (!untouchableIndicies.Contains(i) && item.HasComponent(CId.ItemColor) 
				                                     && item.GetComponent<ItemColor>(CId.ItemColor).id == color)
				{
					untouchableIndicies.Add(i);
				}
			}
		}

		private void RemoveKeyLock(List<int> untouchableIndicies)
		{
		}

		/// <summary>
		/// Marks cells whose field is a Switcher or Pipe, or whose cover is a portal entrance or
		/// exit. A cell matching both checks is added only once because of the Contains guards.
		/// </summary>
		private void Add_Pipe_Switcher_Portrait(List<int> untouchableIndicies)
		{
			for (int i = 0; i < board.count; i++)
			{
				Entity field = board.GetItemAt(LayerId.Fields, i);
				if(field.HasComponent(CId.Switcher) || field.HasComponent(CId.Pipe))
				{
					if(!untouchableIndicies.Contains(i))
					{
						untouchableIndicies.Add(i);
					}
				}
				
				
				Entity cover = board.GetItemAt(LayerId.Covers, i);
				if(cover.HasComponent(CId.PortalEntrance) || cover.HasComponent(CId.PortalExit))
				{
					if(!untouchableIndicies.Contains(i))
					{
						untouchableIndicies.Add(i);
					}
				}
			}
		}

		/// <summary>
		/// Frees listed cells holding Eatable items, except where IsStopDestroying or
		/// IsCoverConstrain is true or the item is a SpawnItem.
		/// </summary>
		private void RemoveCoverdGems(List<int> untouchableIndicies)
		{
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i) && !itemHelper.IsCoverConstrain(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					if (!item.HasComponent(CId.SpawnItem))
					{
						if (item.HasComponent(CId.Eatable))
						{
							untouchableIndicies.Remove(i);
						}

						Entity cover = board.GetItemAt(LayerId.Covers, i);
					}
				}
			}
		}

		/// <summary>
		/// Frees Eatable and Question items. Unlike RemoveCoverdGems there is no SpawnItem
		/// exception. The Contains checks make the second removal a no-op once the first has freed
		/// the cell.
		/// </summary>
		private void RemoveCoverdGemsAndQuestion(List<int> untouchableIndicies)
		{
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i) && !itemHelper.IsCoverConstrain(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					if (item.HasComponent(CId.Eatable) && untouchableIndicies.Contains(i))
					{
						untouchableIndicies.Remove(i);
					}

					ItemType itemType = item.GetComponent<ItemType>(CId.ItemType);
					if ((itemType != null) && ItemTypeId.Question == itemType.id && untouchableIndicies.Contains(i) )
					{
						untouchableIndicies.Remove(i);
					}

					Entity cover = board.GetItemAt(LayerId.Covers, i);
				}
			}
		}

		/// <summary>
		/// Frees cells with Hitpoints items, except stop-destroying cells, cells under a Converter
		/// cover, and SpawnItem items.
		/// </summary>
		private void RemoveHitpointsGems(List<int> untouchableIndicies)
		{
			for (int index = untouchableIndicies.Count - 1; index >= 0; index--)
			{
				int i = untouchableIndicies[index];
				if (!itemHelper.IsStopDestroying(i))
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					
					Entity cover = board.GetItemAt(LayerId.Covers, i);
					if (!cover.HasComponent(CId.Converter) && !item.HasComponent(CId.SpawnItem) && item.HasComponent(CId.Hitpoints))
					{
						untouchableIndicies.Remove(i);
					}
				}
			}
		}

		/// <summary>
		/// Same overlay placement as the boost variant, with the same BoardPosition requirement and
		/// None-component replacement.
		/// </summary>
		private void FadeOutUntouchableItems(List<int> untouchableIndicies)
		{
			for (int i = 0; i < untouchableIndicies.Count; i++)
			{
				int boardIndex = board.GetItemAt(LayerId.Items, untouchableIndicies[i]).GetComponent<BoardPosition>(CId.BoardPosition).index;
				var fadingItem = board.GetItemAt(LayerId.Tutorial, boardIndex);
				if (fadingItem.HasComponent(CId.None))
				{
					fadingItem = repo.CreateEntity();
					board.SetItemAt(LayerId.Tutorial, fadingItem, boardIndex, false);
				}
				itemFactory.InitTutorial(fadingItem, "O", boardIndex);
				fadingItem.EnsureComponent(CId.InputBlocking);
			}
		}
	}
}
