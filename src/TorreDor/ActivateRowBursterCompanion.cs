/*
 * Activates a row-burster companion on the tapped cell, but only if that cell can take it. It
 * gathers the rows to clear around the cell and dispatches a collateral hit for each affected
 * index. It then tags the tapped item with a row-burst event, schedules a delayed animation from
 * the cell to the affected indices and sends those indices to the boss. Finally it marks the
 * companion activated and enters the item-handling phase. Nothing happens when CanPutBurster
 * refuses the cell.
 */
using System;
using Entitas;
using Alsanor.Foundation;
using Alsanor.Utils;

namespace TorreDor
{
	public class ActivateRowBursterCompanion : ActivateCompanion
	{
		[Inject]
		public HitCollateralSignal hitCollateral { get; set; }

		[Inject]
		public IAnimationHelper animationHelper { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public HitBossSignal hitBoss { get; set; }

		override public void Execute()
		{
			if (CanPutBurster(activatedIndex))
			{
				skillType = CompanionTypeId.RowBurster;

				Entity item = board.GetItemAt(LayerId.Items, activatedIndex);
				int midX = board.GetGridX(activatedIndex);
				int midY = board.GetGridY(activatedIndex);
				var affectedIndices = new System.Collections.Generic.List<int>();
				DissolveRows(midX, midY, affectedIndices);

				var events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var ev = new ItemEvents.Event { id = ItemEventId.RowBurst };
				events.events.Add(ev);

				animationHelper.AddDelayedAnimation(activatedIndex,
				                                    affectedIndices,
				                                    settings.bulletAnimationDelay,
				                                    0.35f);

				hitBoss.Dispatch(affectedIndices, affectedIndices.Count, true);

				ActivatedCompanion();
				EnterHandleItemsPhase();
			}
		}

		/// <summary>
		/// The center row is always fully cleared, and settings.rowBursterNum sets the band height.
		/// If it is 3, half is 1, so the loop does nothing and rows y+1 and y-1 are hit on every
		/// second cell. If it is 4, half is 2, so rows y±1 are cleared fully and one extra sparse
		/// row is added. That row is y-2 for odd x and y+2 for even x.
		/// </summary>
		void DissolveRows(int x,int y, System.Collections.Generic.List<int> affectedIndices, bool onlyEverySecond = false)
		{
			int rowBursterNum_2 = settings.rowBursterNum / 2;
			DissolveRow(x, y, affectedIndices, false);
			if (settings.rowBursterNum % 2 == 0)
			{
				for (int i = 1; i < rowBursterNum_2; i++)
				{
					DissolveRow(x, y + i, affectedIndices);
					DissolveRow(x, y - i, affectedIndices);
				}
				DissolveRow(x, x % 2 == 1 ? y - rowBursterNum_2 : y + rowBursterNum_2, affectedIndices, true);
			}
			else
			{
				for (int i = 1; i < rowBursterNum_2; i++)
				{
					DissolveRow(x, y + i, affectedIndices);
					DissolveRow(x, y - i, affectedIndices);
				}
				DissolveRow(x, y + rowBursterNum_2, affectedIndices, true);
				DissolveRow(x, y - rowBursterNum_2, affectedIndices, true);

			}

		}

		/// <summary>
		/// A row whose y, or whose x, lies outside the board is skipped as a whole. In sparse mode
		/// only columns at an odd distance from x are hit. For example, with x=3 on a width of 7,
		/// columns 0, 2, 4 and 6 are hit.
		/// </summary>
		void DissolveRow(int x,int y, System.Collections.Generic.List<int> affectedIndices, bool onlyEverySecond = false)
		{
			if (x < 0 || x >= board.width || y < 0 || y >= board.height)
			{
				return;
			}
			for (int i = 0; i < board.width; i++)
			{
				if (!onlyEverySecond || (Math.Abs(x - i) % 2) == 1)
				{
					int index = board.GetIndex(i, y);
					affectedIndices.Add(index);
					hitCollateral.Dispatch(index, false);
				}
			}
		}

		/// <summary>
		/// The test covers every layer at the cell. Any swap-blocking item refuses the cell. At
		/// least one item must be colored, not climbing and not locked against color change.
		/// </summary>
		bool CanPutBurster(int index)
		{
			var indexItems = board.GetItemsAt(index);
			bool blocked = false;
			bool canDissolve = false;
			foreach (Entity indexItem in indexItems)
			{
				blocked |= indexItem.HasComponent(CId.SwapBlocking);
				canDissolve |= indexItem.HasComponent(CId.ItemColor)
							&& !indexItem.HasComponent(CId.Climbing)
							&& !indexItem.HasComponent(CId.NoChangeColor);
			}
			return !blocked && canDissolve;
		}
	}
}
