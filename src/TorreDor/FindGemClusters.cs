/*
 * Splits the board into clusters of connected usable cells by breadth-first search and measures
 * how interconnected each cluster is. Unblocked gems always count as usable; empties count unless
 * IgnoreEmpties is set, and the other flags add hittable items, droppables or creator fields. Each
 * cluster records its member indices, a count of links to still-unvisited usable neighbours, and
 * weighted extra links to bordering gems or swappable items that are not part of it.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
	public class FindGemClusters : Command {
        /// <summary>
        /// The flags combine bitwise, e.g. UseAllHitableItems | UseDroppables is 6 and enables both
        /// checks.
        /// </summary>
        [Flags]
		public enum Options {
			None = 0,
			IgnoreEmpties = 1,
			UseAllHitableItems = 2,
			UseDroppables = 4,
			UseCreatorFields = 8,
		}

		[Inject]
		public List<GemCluster> gemClusters { get; set; }

		[Inject]
		public FindGemClusters.Options options { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		private bool _ignoreEmpties {
			get { return (options & Options.IgnoreEmpties) == Options.IgnoreEmpties; }
		}

		private bool _useAllHitableItems {
			get { return (options & Options.UseAllHitableItems) == Options.UseAllHitableItems; }
		}

		private bool _useDroppables {
			get { return (options & Options.UseDroppables) == Options.UseDroppables; }
		}

		private bool _useCreatorFields {
			get { return (options & Options.UseCreatorFields) == Options.UseCreatorFields; }
		}

		public override void Execute() {
			// Contains searches this List linearly, so each check costs time proportional to the
			// number of cells visited so far.
			var checkedIndices = new List<int>();
            var toCheckQueue = new Queue<int>();
            for (int i = 0; i < board.count; i++) {
                if (checkedIndices.Contains(i)) {
                    continue;
                }

				Entity item = board.GetItemAt(LayerId.Items, i);

				if (!ShouldUseItem(item, i)) {
                    checkedIndices.Add(i);
					continue;
				}

				var gemCluster = new GemCluster();
                toCheckQueue.Enqueue(i);
				gemClusters.Add(gemCluster);
				
				while (toCheckQueue.Count > 0) {
					int index = toCheckQueue.Dequeue();
					// An index can be enqueued by several members before it is visited; later
					// copies are skipped here.
					if (checkedIndices.Contains(index)) {
						continue;
					}

					var unCheckedNeighbors = GetUncheckedNeighbors(index, checkedIndices, gemCluster);
					gemCluster.memberIndices.Add(index);
					// Connections are counted when a cell is visited, so each link is counted once
					// from the side visited first; e.g. two adjacent usable cells give 1 in total.
					gemCluster.amountConnections += unCheckedNeighbors.Count;
					
					checkedIndices.Add(index);
					for (int j = 0, l = unCheckedNeighbors.Count; j < l; j++) {
						int neighbor = unCheckedNeighbors[j];
						toCheckQueue.Enqueue(neighbor);
					}
				}
			}
		}

		private bool ShouldUseItem(Entity item, int index) {
			if (IsUnblockedGem(item, index))
				return true;

			if (_ignoreEmpties == false && IsEmpty(item, index))
				return true;

			if (_useAllHitableItems && (item.HasComponent(CId.Hitpoints) || item.HasComponent(CId.Wheel)))
				return true;

			if (_useDroppables && item.HasComponent(CId.Droppable))
				return true;

			return _useCreatorFields && IsCreator(item, index);
		}

		private bool IsEmpty(Entity item, int index) {
			bool isEmpty = item.HasComponent(CId.Empty);
			if (isEmpty) {
				var fieldItem = board.GetItemAt(LayerId.Fields, index);
				// An empty cell whose field item has a Spawning component is not treated as empty.
				isEmpty &= fieldItem == null || !fieldItem.HasComponent(CId.Spawning);
			}
			return isEmpty;
		}

		private bool IsUnblockedGem(Entity item, int index) {
			// The non-short-circuit operators mean IsSwappable is called even when neither
			// component is present.
			return (item.HasComponent(CId.ItemColor) | item.HasComponent(CId.AlwaysSwappable)) & itemHelper.IsSwappable(index);
		}

		private bool IsCreator(Entity item, int index) {
			var field = board.GetItemAt(LayerId.Fields, index);
			return field != null ? field.HasComponent(CId.Creator) : false;
		}

		private List<int> GetUncheckedNeighbors(int index, List<int> checkedIndices, GemCluster gemCluster) {
			var unCheckedNeighbors = new List<int>();
			var neighbors = board.GetNeighborIndices(index);

			for (int i = 0, l = neighbors.Count; i < l; i++) {
				int neighbor = neighbors[i];

				Entity neighborItem = board.GetItemAt(LayerId.Items, neighbor);
				if (ShouldUseItem(neighborItem, neighbor)) {
					if (!checkedIndices.Contains(neighbor)) {
						unCheckedNeighbors.Add(neighbor);
					}

					continue;
				}

				//This is extra code to count the borders between specials, prefabs and gems
				if (neighborItem.HasComponent(CId.ItemColor)) {
					// Only neighbours rejected by ShouldUseItem reach here; one bordering several
					// members adds its weight once per member.
					gemCluster.amountExtraConnections += settings.acsWeightMatchable;
				} else if (itemHelper.IsSwappable(neighbor)) {
					gemCluster.amountExtraConnections += settings.acsWeightSwappable;
				}
			}

			return unCheckedNeighbors;
		}
	}
}
