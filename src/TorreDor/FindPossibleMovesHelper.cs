/*
 * Finds swaps between neighbouring cells that would produce a combo, and can reduce a result to
 * moves with distinct fingerprints. Each candidate swap is tried on the board itself and undone
 * right after the combo helper has examined the two swapped cells, so the board is back in its
 * earlier state when the call returns. Always-swappable items form a move with any swappable
 * neighbour without a combo check. The uniqueness filter builds an order-independent list of cells
 * per move and keeps the first move of each fingerprint.
 */
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
namespace TorreDor {
	public class FindPossibleMovesHelper : IFindPossibleMovesHelper {
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IFindCombosHelper findCombos { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		private IList<int> _indices = new List<int>();

		public void Execute(IList<PossibleMove> possibleMoves, IList<int> indices, bool quitEarly, bool checkAlwaysSwappable = true) {
			_indices.Clear();
			for (int i = 0; i < indices.Count; i++) {
				int originIndex = indices[i];
				if (!itemHelper.IsSwappable(originIndex)) {
					continue;
				}

				Entity originItem = board.GetItemAt(LayerId.Items, originIndex);
				IList<int> neighborIndices = board.GetNeighborIndices(originIndex);
				bool isOriginAlwaysSwappable = originItem.HasComponent(CId.AlwaysSwappable);
				for (int j = 0; j < neighborIndices.Count; j++) {
					int targetIndex = neighborIndices[j];
					// Ordinary pairs are checked only from their higher index, so each swap is
					// reported once; always-swappable origins skip this so they pair with every
					// neighbour.
					bool checkIndexBound = targetIndex <= originIndex;
				
					// manage blockedge
					bool specialBlocked = false;
					int locationIndex;
					int specialNeighber = board.FindBlockEdgeNeighbor(originIndex, targetIndex, out locationIndex);
					// Same block-edge rule as the combo helper: location 2, 3 or 4 blocks when bit
					// 1, 2 or 4 of the parsed edge value is set.
					if (specialNeighber != -1) {
						int gridX = board.GetGridX(specialNeighber);
						int gridY = board.GetGridY(specialNeighber);
						int edgeSide = int.Parse(levelList.level.GetFromBlockEdge(gridX, gridY + board.scrollOffset));
						switch (locationIndex) {
							case 2:
								if ((edgeSide & 1) > 0) {
									specialBlocked = true;
								}
							break;
							case 3:
								if ((edgeSide & 2) > 0) {
									specialBlocked = true;
								}
							break;
							case 4:
								if ((edgeSide & 4) > 0) {
									specialBlocked = true;
								}
							break;
						}
					}

					if ((!isOriginAlwaysSwappable && checkIndexBound) || !itemHelper.IsSwappable(targetIndex) || specialBlocked) {
						continue;
					}

					Entity targetItem = board.GetItemAt(LayerId.Items, targetIndex);

					// The move's single combo holds just the two swapped indices, which
					// GetPremoveIndicies treats as a two-item combo.
					if (checkAlwaysSwappable && isOriginAlwaysSwappable) {
						var combosIndicies = new Combo();
						combosIndicies.items.Add(originIndex);
						combosIndicies.items.Add(targetIndex);
						var posmove = new PossibleMove();
						posmove.resultingCombos.Add(combosIndicies);
						posmove.move.origin = originIndex;
						posmove.move.target = targetIndex;
						possibleMoves.Add(posmove);
					} else {
						// Check if they actually have the same color
						if (HaveSameColor(originItem, targetItem)) {
							// Swapping two cells of one colour leaves the board as it was, so it
							// cannot create a new combo.
							continue;
						}

						board.SwapItems(LayerId.Items, originIndex, targetIndex);

						_indices.Clear();
						_indices.Add(originIndex);
						_indices.Add(targetIndex);
						var combinations = new List<Combo>();
						findCombos.Execute(combinations, _indices, quitEarly);
						// The reverse swap must follow immediately, before any early return, or
						// the search would leave the board altered.
						board.SwapItems(LayerId.Items, targetIndex, originIndex);

						if (combinations.Count > 0) {
							var posmove = new PossibleMove();
							posmove.resultingCombos = combinations;
							posmove.move.origin = originIndex;
							posmove.move.target = targetIndex;
							possibleMoves.Add(posmove);
						}
					}

					// quitEarly stops after the first move found in either branch.
					if (quitEarly && possibleMoves.Count > 0) {
						return;
					}
				}
			}
		}

		/// <summary>
		/// Moves whose fingerprints hold the same indices with the same counts are grouped, and the
		/// earliest move of each group is returned; e.g. fingerprints [3,4,5], [5,3,4] and [6,7,8]
		/// keep the first and third move.
		/// </summary>
		public List<PossibleMove> FilterUniquePossibleMoves(List<PossibleMove> possibleMoves) {
			var returnPossibleMove = new List<PossibleMove>();
			var premoveIndicies = new List<List<int>>();

			//Get the fingerprint for the combos
			foreach (var combo in possibleMoves) {
				var premoveIndicie = GetPremoveIndicies(combo);
				premoveIndicies.Add(premoveIndicie);
			}

			var alreadyChecked = new List<int>();
			for (int i = 0, l = premoveIndicies.Count; i < l; i++) {
				if (!alreadyChecked.Contains(i)) {
					returnPossibleMove.Add(possibleMoves[i]);
					var found = premoveIndicies[i];
					for (int j = 0; j < l; j++) {
						var potentialQuantity = premoveIndicies[j];
						if (ScrambledEquals(found, potentialQuantity)) {
							alreadyChecked.Add(j);
						}
					}
				}
			}

			return returnPossibleMove;
		}

		private bool HaveSameColor(Entity itemA, Entity itemB) {
			bool haveSameColor = false;
			if (itemA.HasComponent(CId.ItemColor)) {
				ItemColor itemAColor = itemA.GetComponent<ItemColor>(CId.ItemColor);
				if (itemB.HasComponent(CId.ItemColor)) {
					ItemColor itemBColor = itemB.GetComponent<ItemColor>(CId.ItemColor);
					haveSameColor = (itemAColor.id == itemBColor.id);
				}
			}
			return haveSameColor;
		}

		//Make the premovelist with for each combo 
		private List<int> GetPremoveIndicies(PossibleMove possibleMove) {
			var premoveIndicies = new List<int>();

			// Counts two-item combos; if every combo is one, the same-colour expansion below is
			// skipped.
			int redundantCombo = 0;
			foreach (var combo in possibleMove.resultingCombos) {
				//If there are only 2 items then just look at where the combo happens
				if (combo.items.Count == 2) {
					premoveIndicies.Add(possibleMove.move.origin);
					redundantCombo++;
				} else {
					// E.g. origin 4, target 5 and combo {5,6,7}: 5 is recorded as 4, giving
					// [4,6,7].
					foreach (var itemIndex in combo.items) {
						//Check if the item is in the possible move.
						//If it is then add the index of the target. When the combo is done no need to look at where that item is
						if (possibleMove.move.origin == itemIndex) {
							premoveIndicies.Add(possibleMove.move.target);
						} else if (possibleMove.move.target == itemIndex) {
							premoveIndicies.Add(possibleMove.move.origin);
						} else {
							premoveIndicies.Add(itemIndex);
						}
					}
				}
			}

			if (redundantCombo != possibleMove.resultingCombos.Count) {
				AddAdjecentGemsWithSameColor(premoveIndicies);
			}
			return premoveIndicies;
		}

		/// <summary>
		/// Grows the list by flood fill over same-colour neighbours. Every index already in the
		/// list must hold an item with ItemColor, since its colour is read without a check.
		/// </summary>
		private void AddAdjecentGemsWithSameColor(List<int> premoveIndicies) {
			var pending = new Stack<int>(premoveIndicies);
			while (pending.Count > 0) {
				var currentIndex = pending.Pop();
				var currentColorId = board.GetItemAt(LayerId.Items, currentIndex).GetComponent<ItemColor>(CId.ItemColor).id;
				var neighboringIndicies = board.GetNeighborIndices(currentIndex);
				foreach (var n in neighboringIndicies) {
					var neighboringItem = board.GetItemAt(LayerId.Items, n);
					if (neighboringItem.HasComponent(CId.ItemColor)
					    && currentColorId == neighboringItem.GetComponent<ItemColor>(CId.ItemColor).id
					    && !premoveIndicies.Contains(n)) {
						premoveIndicies.Add(n);
						pending.Push(n);
					}
				}
			}
		}

		/// <summary>
		/// Compares the lists as multisets: [1,1,2] and [2,1,1] bring every count back to zero and
		/// match, while [1,2] and [1,2,2] drive the count of 2 to -1 and fail.
		/// </summary>
		public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2) {
			var itemCounts = new Dictionary<T, int>();
			foreach (var item in list1) {
				if (itemCounts.ContainsKey(item)) {
					itemCounts[item]++;
				} else {
					itemCounts.Add(item, 1);
				}
			}
			foreach (var item in list2) {
				if (itemCounts.ContainsKey(item)) {
					itemCounts[item]--;
				} else {
					return false;
				}
			}
			foreach (var count in itemCounts.Values) {
				if (count != 0)
					return false;
			}
			return true;
		}
	}
}
