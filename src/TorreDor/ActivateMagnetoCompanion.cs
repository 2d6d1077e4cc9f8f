/*
 * Pulls every swappable item sharing the activated item's color into a group of Magnetic cells
 * around the activated cell. The target cells come from a breadth-first search outward from the
 * activated cell. If that falls short, more searches start from nearby Magnetic cells. Each
 * target's item is removed and scored, any matching lock is hit, the colored item is animated into
 * the cell, and its old cell gets a new empty item. Execute then points the current move at the
 * activated cell and enters the RenderMagneto phase.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateMagnetoCompanion : ActivateCompanion
	{
		[Inject]public ISettings settings { get; set; }
		[Inject]public IEntityCache repo { get; set; }
		[Inject]public ICurrentMove currentMove { get; set; }
		[Inject]public MoveItemToSignal moveItemTo { get; set; }
		[Inject]public IItemFactory itemFactory { get; set; }
		[Inject]public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
		[Inject]public IItemHelper itemHelper { get; set; }
		[Inject]public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }
		
		/// <summary>
		/// Both early returns happen before ActivatedCompanion, so an unswappable or uncolored
		/// activated item leaves the companion state and phase unchanged.
		/// </summary>
		public override void Execute()
		{
			if (!itemHelper.IsSwappable(activatedIndex))
			{
				return;
			}

			skillType = CompanionTypeId.Magneto;
			ColorId colorId = GetColorId(activatedIndex);
			if (colorId == ColorId.None)
			{
				return;
			}
			MoveItems(colorId);
			currentMove.origin = currentMove.target = activatedIndex;
			ActivatedCompanion();
			passiveSkillDataPerRound_Game.UpdateCompanionFlagSp();
			phases.Enter(PhaseType.RenderMagneto);
		}

		/// <summary>
		/// N is the number of same-colored items, which includes the activated item itself.
		/// Example: colored [3,10,17,20,40] with activated cell 10, and targets found as
		/// [10,11,9,20,30]. The shared cells 10 and 20 are dropped, giving colored [3,17,40] and
		/// targets [11,9,30]. Then 3 moves to 11, 17 to 9 and 40 to 30. Pairing is by list
		/// position, so colored items go in board order while targets go in discovery order.
		/// </summary>
		private void MoveItems(ColorId colorId)
		{
			IList<int> magneticIndices = CollectMagneticIndices(colorId);
			int magneticIndicesCount = magneticIndices.Count;

			List<int> usableIndices = new List<int>();
			FindUsableIndices(magneticIndicesCount, activatedIndex, usableIndices);

			if (usableIndices.Count < magneticIndicesCount)
			{
				Queue<int> overflowNeighbors = GetOverflowNeighbors(magneticIndicesCount, activatedIndex, usableIndices);

				while (usableIndices.Count < magneticIndicesCount && overflowNeighbors.Count > 0)
				{
					FindUsableIndices(magneticIndicesCount, overflowNeighbors.Dequeue(), usableIndices);
				}
			}

			RemoveUsableMagnetics(usableIndices, magneticIndices);

			for (var i = 0; i < usableIndices.Count; i++)
			{
				MoveMagneticItem(magneticIndices[i], usableIndices[i]);
			}
		}
		
		/// <summary>
		/// A cell already holding a colored item keeps it and needs no move, so it leaves both
		/// lists. Indices are unique in each list, so Remove takes out exactly the current entry,
		/// and walking backwards keeps the unvisited positions stable.
		/// </summary>
		private void RemoveUsableMagnetics(IList<int>usableIndices, IList<int> magneticIndices)
		{
			for (var i = usableIndices.Count - 1; i >= 0; i--)
			{
				int index = usableIndices[i];
				if (!magneticIndices.Contains(index))
				{
					continue;
				}
				
				magneticIndices.Remove(index);
				usableIndices.Remove(index);
			}
		}

		/// <summary>
		/// The start cell is always added, even if it is not Magnetic. After that, only swappable
		/// Magnetic neighbors not yet listed are added. The search stops once the list reaches
		/// maxCount, so a second call on the same list only fills what is still missing.
		/// </summary>
		private void FindUsableIndices(int maxCount, int startIndex, IList<int> usableIndices)
		{
			if (!usableIndices.Contains(startIndex)) usableIndices.Add(startIndex);
			Queue<int> queue = new Queue<int>();
			queue.Enqueue(startIndex);
			while (queue.Count > 0 && usableIndices.Count < maxCount)
			{
				int index = queue.Dequeue();

				foreach (int nIndex in board.GetNeighborIndices(index))
				{
					if (itemHelper.IsSwappable(nIndex) && IsMagnetic(nIndex) && !usableIndices.Contains(nIndex))
					{
						usableIndices.Add(nIndex);
						if (usableIndices.Count == maxCount) break;
						queue.Enqueue(nIndex);
					}
				}
			}
		}

		/// <summary>
		/// Walks the neighbor groups returned for an unbounded radius in their given order and
		/// collects unlisted swappable Magnetic cells. It stops once it has `amount` of them, which
		/// is the full count and not the shortfall.
		/// </summary>
		private Queue<int> GetOverflowNeighbors(int amount, int startIndex, IList<int> usableIndices)
		{
			var indices = new Queue<int>();
			var allNeighbors = board.GetNeighborIndicesInRadius(startIndex, int.MaxValue);
			for (var indexInRadius = 0; indexInRadius < allNeighbors.Count; indexInRadius++)
			{
				IList<int> neighbors = allNeighbors[indexInRadius];
				for (var indexInNeighbors = 0; indexInNeighbors < neighbors.Count; indexInNeighbors++)
				{
					int index = neighbors[indexInNeighbors];
					if (itemHelper.IsSwappable(index) && IsMagnetic(index) && !usableIndices.Contains(index))
					{
						indices.Enqueue(index);
						if (indices.Count >= amount)
						{
							return indices;
						}
					}
				}
			}
			return indices;
		}

		/// <summary>
		/// The target item is removed first with spawning off, so the moved item takes its cell.
		/// The source cell then gets a fresh empty item rather than staying vacant.
		/// </summary>
		private void MoveMagneticItem(int magneticIndex, int neighborIndex)
		{
			Entity neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);
			CheckKeyLock(neighborItem);
			
			removeAndScoreItem.Dispatch(neighborItem, new RemoveAndScoreItem.Options{ removeView = true, spawnItem = false});
			
			Entity magneticItem = board.GetItemAt(LayerId.Items, magneticIndex);
			moveItemTo.Dispatch(magneticItem, neighborIndex, settings.magnetoCompanionAnimationDuration, false);

			Entity clone = repo.CreateEntity();
			itemFactory.InitEmptyItem(clone, magneticIndex, LayerId.Items);
			board.SetItemAt(LayerId.Items, clone, magneticIndex, false);
		}

		/// <summary>
		/// Removing a Key item damages every lock cover of the same color without destroying it.
		/// Each such lock loses one hitpoint, clamped so it never goes below zero.
		/// </summary>
		protected void CheckKeyLock(Entity item)
		{
			if(item.HasComponent(CId.Key))
			{
				ItemColor itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
				foreach (Entity itemAt in board.FindItemsWithComponent(LayerId.Covers, CId.Lock))
				{
					if (itemAt.GetComponent<ItemColor>(CId.Lock_Color).id == itemColor.id)
					{
						itemAt.EnsureComponent<Damage>(CId.Damage).destroy = false;
						Hitpoints hp = itemAt.GetComponent<Hitpoints>(CId.Lock_Hitpoints);
						hp.amount = Math.Max(0, hp.amount - 1);
					}
				}
			}
		}

		/// <summary>
		/// Scans cells in ascending order, which fixes the order in which colored items are paired
		/// with targets.
		/// </summary>
		private IList<int> CollectMagneticIndices(ColorId colorId)
		{
			var indices = new List<int>();
			for (var index = 0; index < board.count; index++)
			{
				if (itemHelper.IsSwappable(index) && GetColorId(index) == colorId)
				{
					indices.Add(index);
				}
			}

			return indices;
		}

		private bool IsMagnetic(int index)
		{
			return board.GetItemAt(LayerId.Items,index).HasComponent(CId.Magnetic);
		}
		
		/// <summary>
		/// Returns ColorId.None for items without ItemColor, which Execute treats as nothing to
		/// pull.
		/// </summary>
		private ColorId GetColorId(int index)
		{
			ItemColor item_Color = board.GetItemAt(LayerId.Items,index).GetComponent<ItemColor>(CId.ItemColor);
			if (item_Color == null)
			{
				return ColorId.None;
			}

			return item_Color.id;
		}
	}
}
