/*
 * Answers questions about the board by checking which components the entities at an index carry.
 * Per-index checks read every item through board.GetItemsAt, or one layer through GetItemAt.
 * Type-based queries all go through IterateOverAllBoardItems, which walks every board index and
 * every item on it and calls back for each item whose ItemType id matches. Other checks compare an
 * entity's ItemType id against fixed sets of ids.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class ItemHelper : IItemHelper
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		/// <summary>
		/// Item types that count as droppable; IsDroppable only tests membership in this list.
		/// </summary>
		private static List<ItemTypeId> _dropItemTypes = new List<ItemTypeId> { ItemTypeId.Drop1, ItemTypeId.Drop2, ItemTypeId.Drop3 };


		public bool IsBlocked(int index)
		{
			var tmpItems = board.GetItemsAt (index);

			bool result = false;

			// Stops at the first Blocking or SwapBlocking item, so the search order does not
			// change the result.
			for (int j = tmpItems.Count - 1; j >= 0 ; j--) 
			{
				var tmpEntity = tmpItems [j];
				// if there's a blocking item at this index, deny movement
				if (tmpEntity.HasComponent(CId.Blocking) || tmpEntity.HasComponent(CId.SwapBlocking)) {
					result = true;
					break;
				}
			}

			return result;
		}

		public bool IsSwappable(int index)
		{
			var items = board.GetItemsAt(index);

			var isSwappable = false;
			var isBlocked = false;
			// Any SwapBlocking item makes the index unswappable even when a Swappable item is also
			// present, so the loop breaks there. For example, items [Swappable, SwapBlocking]
			// scanned from the end reach SwapBlocking first and return false.
			for (int i = items.Count - 1; i >= 0 ; i--) {
				var item = items [i];

				if (item.HasComponent (CId.SwapBlocking)) {
					isBlocked = true;
					break;
				} 
				if (!isSwappable && item.HasComponent (CId.Swappable)) {
					isSwappable = true;
				}
			}
			return !isBlocked && isSwappable;
		}

		public bool IsDroppable(ItemTypeId id) {
			return _dropItemTypes.Contains(id);
		}

		public bool IsDestructableBlocker(int index) {
			bool result = false;
			var items = board.GetItemsAt (index);
			for (int j = 0; j < items.Count; j++) 
			{
				var tmpEntity = items [j];
				// Only an item with both Hitpoints and Blocking counts, so a blocker without
				// hitpoints gives false.
				if (tmpEntity != null &&tmpEntity.HasComponent (CId.Hitpoints) && tmpEntity.HasComponent (CId.Blocking)) 
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public int AmountOnBoard(ItemTypeId id) {
			int amount = 0;
			// The lambda captures amount, so each matching item adds one, and an index that holds
			// two matching items counts twice.
			IterateOverAllBoardItems (id, (int index, Entity item) => {
				amount++;
			});
			return amount;
		}

		public List<Entity> GetItems(ItemTypeId id) {
			var items = new List<Entity>();
			IterateOverAllBoardItems (id, (int index, Entity item) => {
				items.Add( item);
			});
			return items;
		}

		public List<int> GetIndices(ItemTypeId id) {
			var indices = new List<int>();
			IterateOverAllBoardItems (id, (int index, Entity item) => {
				indices.Add(index);
			});
			return indices;
		}

		public void IterateOverAllBoardItems(ItemTypeId id, Action<int, Entity> iterator) {

			// Only indices in board.allIndices are visited; null entries and entities without an
			// ItemType are skipped.
			for (int i = 0; i < board.allIndices.Count; i++) 
			{
				var tmpIndex = board.allIndices[i];
				var tmpItems = board.GetItemsAt(tmpIndex);
				for (int j = 0; j < tmpItems.Count; j++) 
				{
					var tmpEntity = tmpItems [j];
					if (tmpEntity != null  && tmpEntity.HasComponent (CId.ItemType) && tmpEntity.GetComponent <ItemType> (CId.ItemType).id == id) 
					{
						iterator (tmpIndex, tmpEntity);
					}
				}
			}
		}

		public bool IsBlockingOrGlue (int index)
		{
			// Looks only at the Items layer; an empty cell, an item whose ItemType is null, and
			// ItemTypeId.Blocking all count as blocking.
			var item = board.GetItemAt (LayerId.Items, index);
			if (item == null) {
				return true;
			}
			var itemType = item.GetComponent<ItemType> (CId.ItemType);
			if (itemType == null) {
				return true;
			}
			if (itemType.id == ItemTypeId.Blocking)
			{
				return true;
			}
			return false;
		}

		public bool IsStopDestroying(int index)
		{

			var items = board.GetItemsAt (index);
			for (int i = items.Count - 1; i >= 0; i--) 
			{
				if(items[i].HasComponent(CId.DestroyStopping))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsEmptyField(int index)
		{
			var item = board.GetItemAt(LayerId.Fields, index);

			// A field with no entity, or with no ViewComponent, counts as empty.
			if (item == null || !item.HasComponent(CId.ViewComponent))
			{
				return true;
			}

			return false;
		}

		public bool IsCoverConstrain(int index)
		{
			// The index must hold an entity on the Covers layer, because the result of GetItemAt
			// is used without a null check.
			if (board.GetItemAt(LayerId.Covers, index).HasComponent(CId.CoverConstrain))
			{
				return true;
			}
			return false;
		}

		public bool IsNoChangeColor(int index)
		{
			// The same precondition applies here, for the Items layer.
			if (board.GetItemAt(LayerId.Items, index).HasComponent(CId.NoChangeColor))
			{
				return true;
			}
			return false;
		}

		public bool IsStoneBomb(Entity item)
		{

			var typeInfo = item.GetComponent<ItemType> (CId.ItemType);
			if (typeInfo != null) {
				// Matches seven StoneBomb ids; an item with no ItemType gives false.
				if ( (ItemTypeId.StoneBomb_Bomb == typeInfo.id)
					||(ItemTypeId.StoneBomb_Bullet == typeInfo.id)
					||(ItemTypeId.StoneBomb_Rainbow == typeInfo.id)
					||(ItemTypeId.StoneBomb_StarBullet == typeInfo.id)
					||(ItemTypeId.StoneBomb_DoubleBomb == typeInfo.id)
					||(ItemTypeId.StoneBomb_DoubleRainbow == typeInfo.id)
					||(ItemTypeId.StoneBomb_TriBullet == typeInfo.id) )
					{
						return true;
					}
			}
			return false;
		}

		public bool IsCountDownStoneBomb(Entity item)
		{

			var typeInfo = item.GetComponent<ItemType> (CId.ItemType);
			if (typeInfo != null) {
				// Matches five CountDownStoneBomb ids; this set has no Double variants.
				if ( (ItemTypeId.CountDownStoneBomb_Bomb == typeInfo.id)
					||(ItemTypeId.CountDownStoneBomb_Bullet == typeInfo.id)
					||(ItemTypeId.CountDownStoneBomb_Rainbow == typeInfo.id)
					||(ItemTypeId.CountDownStoneBomb_StarBullet == typeInfo.id)
					||(ItemTypeId.CountDownStoneBomb_TriBullet == typeInfo.id) )
				{
						return true;
					}
			}
			return false;
		}

		public bool IsCountDownBomb(Entity item)
		{
			// Tests a component rather than the ItemType id, unlike the two checks above.
			return item.HasComponent (CId.CountDownBomb);
		}
	}
}
