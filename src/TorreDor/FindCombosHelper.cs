/*
 * Finds same-colour connected groups by flood fill from the given start indices and reports each
 * group at least round.comboMinLength long. A shared checked array keeps each index in at most one
 * group per call, and the two reusable collections are cleared before each group.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
	public class FindCombosHelper : IFindCombosHelper {
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[PostConstruct]
		public void Reset() {
			_potentialCombo.Clear();
			_matchingNeighbors.Clear();
		}

		public void Execute(IList<Combo> combos, IList<int> indices, bool quitEarly) {
			// Sized by all indices, so every start index and neighbour must lie within that range.
			var checkedIndices = new bool[board.allIndices.Count];
			for (int i = 0; i < indices.Count; i++) {
				int origin = indices[i];
				if (checkedIndices[origin]) {
					continue;
				}

				Entity originItem = board.GetItemAt(LayerId.Items, origin);
				if (!IsMatchable(originItem, origin)) {
					checkedIndices[origin] = true;
					continue;
				}

				_potentialCombo.Clear();
				_matchingNeighbors.Clear();
				// Every index reached below shares this colour and is not separated from its
				// predecessor by a block edge.
				var colorId = originItem.GetComponent<ItemColor>(CId.ItemColor).id;
				_matchingNeighbors.Push(origin);
				while (_matchingNeighbors.Count > 0) {
					int current = _matchingNeighbors.Pop();
					if (checkedIndices[current]) {
						continue;
					}
					checkedIndices[current] = true;
					_potentialCombo.Add(current);

					IList<int> neighbors = board.GetNeighborIndices(current);
					for (int j = 0; j < neighbors.Count; j++) {
						int neighbor = neighbors[j];
						if (checkedIndices[neighbor]) {
							continue;
						}

						Entity neighborItem = board.GetItemAt(LayerId.Items, neighbor);
						// Unmatchable cells are marked checked so they are neither revisited nor
						// used as later origins; a matchable cell of another colour stays
						// unchecked and can start its own group.
						if (!IsMatchable(neighborItem, neighbor)) {
							checkedIndices[neighbor] = true;
							continue;
						}

						if (!HaveBlockEdge(current, neighbor) && neighborItem.GetComponent<ItemColor>(CId.ItemColor).id == colorId) {
							_matchingNeighbors.Push(neighbor);
						}
					}
				}

				if (_potentialCombo.Count >= round.comboMinLength) {
					var combo = new Combo(_potentialCombo);
					combos.Add(combo);
					// With quitEarly the first qualifying group ends the call, leaving later
					// indices unexamined.
					if (quitEarly) {
						return;
					}
				}
			}
		}

		private bool IsMatchable(Entity item, int index) {
			return item.HasComponent(CId.ItemColor) && !itemHelper.IsCoverConstrain(index);
		}

		/// <summary>
		/// A pair is blocked when the board reports an edge cell and the level's edge value, parsed
		/// as an int, has the bit for the reported location set: location 2 uses bit 1, 3 uses 2, 4
		/// uses 4; any other location never blocks.
		/// </summary>
		private bool HaveBlockEdge(int index, int neighber) {
			bool haveBlockEdge = false;
			int locationIndex;
			int specialNeighber = board.FindBlockEdgeNeighbor(index, neighber, out locationIndex);
			if (specialNeighber != -1) {
				int gridX = board.GetGridX(specialNeighber);
				int gridY = board.GetGridY(specialNeighber);
				int edgeSide = int.Parse(levelList.level.GetFromBlockEdge(gridX, gridY + board.scrollOffset));
				switch (locationIndex) {
					case 2:
						if ((edgeSide & 1) > 0) {
							haveBlockEdge = true;
						}
						break;
					case 3:
						if ((edgeSide & 2) > 0) {
							haveBlockEdge = true;
						}
						break;
					case 4:
						if ((edgeSide & 4) > 0) {
							haveBlockEdge = true;
						}
						break;
				}
			}
			return haveBlockEdge;
		}

		private IList<int> _potentialCombo = new List<int>();
		private Stack<int> _matchingNeighbors = new Stack<int>();
	}
}
