/*
 * Board queries by index or item type: blocking, swappable, droppable and related checks, counts,
 * item and index lists, iteration with a callback, and predicates on single entities for stone and
 * countdown bombs.
 */
using System;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IItemHelper
	{
		bool IsBlocked(int index);
		bool IsSwappable(int index);
		bool IsDroppable(ItemTypeId id);
        bool IsDestructableBlocker(int index);

		int AmountOnBoard(ItemTypeId id);
        List<Entity> GetItems(ItemTypeId id);
        List<int> GetIndices(ItemTypeId id);
		void IterateOverAllBoardItems(ItemTypeId id, Action<int, Entity> iterator);
        bool IsBlockingOrGlue(int index);

        bool IsStopDestroying(int index);
        bool IsNoChangeColor(int index);

		bool IsCoverConstrain(int index);

        bool IsEmptyField(int index);

        bool IsStoneBomb(Entity item);

        bool IsCountDownStoneBomb(Entity item);

        bool IsCountDownBomb(Entity item);
    }
}
