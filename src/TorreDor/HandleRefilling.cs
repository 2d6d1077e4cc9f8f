/*
 * Settles the board after gems are cleared: it repeatedly drops, pulls and teleports items into
 * empty cells, and it records each item's motion as a timed MovePath for later animation. Execute
 * runs numbered steps. Each step repeats the beaming, falling and merging passes until no further
 * item moves, then gives every unmoved item a waiting step. Shared state across a step includes
 * the set of already moved items, the per-column fall counters and a per-cell memory of the last
 * diagonal used. Reachability from spawning fields is computed once per Execute, before any step
 * runs. When nothing is refilled, the command hands off to colour sweeps or combo detection
 * instead.
 */
using System;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace TorreDor {
	public class HandleRefilling : Command {
		/// <summary>
		/// Caps both the outer step loop in Execute and the inner pass loop in LoopOverItems, so a
		/// board that never settles still terminates.
		/// </summary>
		private const int MAX_ITERATIONS = 8192;
		/// <summary>
		/// Scales the per-item start delay in AddStep, so items later in a column's fall order
		/// start a fraction of a move later.
		/// </summary>
		private const float DELAY_FACTOR = 0.3f;

		/// <summary>
		/// Index of the current animation step; the timestamps of every step added to a MovePath
		/// are derived from it.
		/// </summary>
		private int _step;

		/// <summary>
		/// Items that have already moved in the current step; every pass checks it so an item moves
		/// at most once per step.
		/// </summary>
		private HashSet<Entity> _movedItems = new HashSet<Entity>();
		private IDictionary<string, float> _durations = new Dictionary<string, float>();

		private IList<int> _directions = new List<int> {
			BoardNeighbors.NORTH_WEST,
			BoardNeighbors.NORTH_EAST
		};

		/// <summary>
		/// Per grid column, the number of items that have started falling in this step; MoveItems
		/// reads it to stagger start delays.
		/// </summary>
		private int[] fallingItemsCountInColumn;
		/// <summary>
		/// For each board index, the falling direction index (0, 1 or 2) last used there;
		/// HandleItemsAt starts at the next one, so diagonal pulls alternate between sides across
		/// steps.
		/// </summary>
		private int[] lastUsedDirectionIndexForIndex;

		/// <summary>
		/// Index 0 is north-west, index 1 is north and index 2 is north-east; ignoreList and
		/// lastUsedDirectionIndexForIndex store these indices, not direction values.
		/// </summary>
		private int[] posssibleFallingDirections = new int[] {
			BoardNeighbors.NORTH_WEST,
			BoardNeighbors.NORTH,
			BoardNeighbors.NORTH_EAST,
		};

		private int[] needsBlockerAtLockup = new int[] {
			BoardNeighbors.SOUTH_WEST,
			BoardNeighbors.NONE,
			BoardNeighbors.SOUTH_EAST,
		};

		/// <summary>
		/// Direction indices that HandleItemsAt must not try for the current empty cell; it is
		/// rebuilt for each cell.
		/// </summary>
		private List<int> ignoreList = new List<int>();

		/// <summary>
		/// True for cells that items can reach by falling from a spawning field, as computed by
		/// InitIsReachable.
		/// </summary>
		private bool[] isReachable;

		private IList<int> _mergeDirections = new List<int> {
			BoardNeighbors.NORTH_WEST,
			BoardNeighbors.NORTH,
			BoardNeighbors.NORTH_EAST,
		};

		private IDictionary<ItemTypeId, IDictionary<ItemTypeId, string>> _mergeMap;
		

		[Inject]
		public IBoard board { get; set; }
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public IGamePhases phases { get; set; }
		
		[Inject]
		public IColorSweeps colorSweeps { get; set; }
		[Inject]
		public StartNextSweepSignal startNextSweep { get; set; }
		[Inject]
		public SweepNextColorSignal sweepNextColor { get; set; }
		[Inject]
		public FindAndDissolveCombosSignal findAndDissolveCombos { get; set; }

		[Inject]
		public AdjustColorSpawningPercentagesSignal adjustColorSpawningPercentages { get; set; }

		[Inject]
		public IUser user { get; set; }

		/// <summary>
		/// Start time of the current step. For example, with moveDuration 0.2 and a move factor of
		/// 0.7, step 3 starts at 0.42 and nextTimeStamp is 0.56.
		/// </summary>
		private float currentTimeStamp {
			get { return _step * settings.moveDuration * GetMoveFactorByLevel(); }
		}
			
		private float nextTimeStamp {
			get { return (_step + 1) * settings.moveDuration * GetMoveFactorByLevel(); }
		}

		public override void Execute() {
			var refilled = false;
			_step = 0;
			_durations.Clear();
			var swapCount = 0;

			// The column counters are reallocated on every Execute because the board width can
			// differ between runs.
			InitFallingItemsCount();

			// The array is kept between executions unless the board size changes, so the
			// alternation of diagonal directions carries over from one refill to the next.
			if (lastUsedDirectionIndexForIndex == null || lastUsedDirectionIndexForIndex.Length != board.count) {
				ResetLastUsedDirection();
			}

			InitIsReachable();

			// Each iteration is one animation step. The loop ends on the first step in which no
			// item moved, or after MAX_ITERATIONS steps.
			do {
				ResetFallingItemsCount();

				_movedItems.Clear();
				swapCount += LoopOverItems();
				_step++;

				// Records whether any step moved an item; this decides which follow-up is
				// dispatched after the loop.
				refilled |= _movedItems.Count > 0;
			} while (_movedItems.Count > 0 && _step < MAX_ITERATIONS);

			// Trailing waiting steps are removed from each path. A path left with one step or none
			// holds only its starting anchor, so the whole component is dropped.
			foreach (var index in board.allIndices) {
				var item = board.GetItemAt(LayerId.Items, index);
				var movePath = item.GetComponent<MovePath>(CId.MovePath);
				if (movePath != null) {
					movePath.TrimWaitingStepsAtEnd();
					if (movePath.steps.Count <= 1) {
						item.RemoveComponent(CId.MovePath);
					}
				}
			}

			// After a refill, the spawn percentages and refilled colours are adjusted. On a
			// settled board, colour sweeping is tried first, and combos are searched only when no
			// sweep is pending.
			if (refilled) {
				adjustColorSpawningPercentages.Dispatch();
				phases.Enter(PhaseType.AdjustRefilledColors);
			} else {
				if (!SweepNextColor()) {
					findAndDissolveCombos.Dispatch(false);
				}
			}
		}

		/// <summary>
		/// Returns true when sweeps or colours remain. When no colours are left but sweeps are, the
		/// next sweep is started before the next colour sweep is dispatched.
		/// </summary>
		private bool SweepNextColor()
		{
			var cleaningOver = colorSweeps.sweepCount > 0 || colorSweeps.colorCount > 0;
			
			if (cleaningOver)
			{
				if (colorSweeps.colorCount == 0)
				{
					startNextSweep.Dispatch();
				}
				sweepNextColor.Dispatch();
			}
			return cleaningOver;
		}

		/// <summary>
		/// Repeats the three passes while the previous round grew the moved set, so a chain of
		/// items filling each other's cells settles within one step. It returns the number of
		/// rounds run.
		/// </summary>
		private int LoopOverItems() {
			int movedItemCount;
			var loopOverItemCount = 0;

			do {
				movedItemCount = _movedItems.Count;
				ProcessBeaming();
				ProcessFalling();
				ProcessMerging();

				loopOverItemCount++;
			} while (movedItemCount < _movedItems.Count && loopOverItemCount < MAX_ITERATIONS);

			// Items that did not move this step are held in place until nextTimeStamp, so their
			// paths stay aligned in time with the moving items.
			AddWaitingSteps();

			return loopOverItemCount;
		}

		/// <summary>
		/// Each unmoved item first gets an anchor step at currentTimeStamp from EnsureMovePath if
		/// its path is empty, then a waiting step at the same position.
		/// </summary>
		private void AddWaitingSteps() {
			foreach (var index in board.allIndices) {
				var item = board.GetItemAt(LayerId.Items, index);
				if (!_movedItems.Contains(item)) {
					EnsureMovePath(item, index);

					var pos = board.GetScreenPos(index);
					item.GetComponent<MovePath>(CId.MovePath).AddStep(pos, nextTimeStamp, BoardNeighbors.NONE, true);
				}
			}
		}

		/// <summary>
		/// Swaps the board positions of an empty placeholder and a movable item. The placeholder
		/// takes the item's old index and the item takes the empty index, and a timed path step
		/// records the move.
		/// </summary>
		private void MoveItems(Entity emptyItem, Entity movableItem, int direction) {
			var emptyItemPosition = emptyItem.GetComponent<BoardPosition>(CId.BoardPosition);
			var movableItemPosition = movableItem.GetComponent<BoardPosition>(CId.BoardPosition);

			var movableIndex = movableItemPosition.index;
			var emptyIndex = emptyItemPosition.index;

			// Both BoardPosition components are updated before SetItemAt, so the board and the
			// entities agree on the new indices.
			emptyItemPosition.index = movableIndex;
			movableItemPosition.index = emptyIndex;

			board.SetItemAt(LayerId.Items, emptyItem, emptyItemPosition.index, false);
			var gridX = board.GetGridX(movableIndex);
			// Post-increment: the first item to fall in a column this step gets 0 and the second
			// gets 1, which yields no delay and one delay unit in AddStep.
			var fallingItems = fallingItemsCountInColumn[gridX]++;

			// The anchor must be added before AddStep, so that the path starts at the item's
			// origin at currentTimeStamp.
			EnsureMovePath(movableItem, movableIndex);
			AddStep(movableItem, emptyIndex, direction, fallingItems);

			// The item is stored on its own layer only when the target is on the board; the range
			// check guards SetItemAt against an index outside 0 to count minus 1.
			if (emptyIndex >= 0 && emptyIndex < board.count) {
				board.SetItemAt(movableItemPosition.layerId, movableItem, emptyIndex, false);
			}

			CheckConverter(movableItem, movableIndex, emptyIndex, direction);

			_movedItems.Add(movableItem);
		}

		/// <summary>
		/// Marks an item as converted when its move passes over a Converter cover. The hit points
		/// and converter id are copied from that cover onto the item.
		/// </summary>
		private void CheckConverter(Entity moveableItem, int originIndex, int targetIndex, int direction) {
			if (!moveableItem.HasComponent(CId.NoConverted)) {
				var converterIndexList = board.FindItemIndicesWithComponent(LayerId.Covers, CId.Converter);
				// For diagonal moves, the integer midpoint of the two indices is the candidate
				// cell. It counts only if it is a board neighbour of both ends.
				var checkIndex = (originIndex + targetIndex) / 2;
				var converterFound = false;
				// Straight falls can span several rows, for example when passing windows. Every
				// row from the origin up to the target, excluding the target, is scanned, and the
				// last converter found wins.
				if (direction == BoardNeighbors.SOUTH) {
					for (var index = originIndex; index < targetIndex; index += board.width) {
						if (converterIndexList.Contains(index)) {
							converterFound = true;
							checkIndex = index;
						}
					}
				} else {
					converterFound = converterIndexList.Contains(checkIndex) && board.AreNeighbors(checkIndex, originIndex) && board.AreNeighbors(checkIndex, targetIndex);
				}

				if (converterFound) {
					// Only an item that still has a board position is converted.
					if (!moveableItem.HasComponent(CId.BoardPosition)) {
						return;
					}
					moveableItem.EnsureComponent(CId.Converted);
					var converterComponent = moveableItem.EnsureComponent<ConverterType>(CId.ConverterType);
					// The default is 1 hit point unless the converter cover carries its own
					// Hitpoints amount.
					converterComponent.hitpoints = 1;
					converterComponent.delay = 0.02f;
					converterComponent.changeScreenPos = board.GetScreenPos(originIndex);
					var converterItem = board.GetItemAt(LayerId.Covers, checkIndex);
					if (converterItem.HasComponent(CId.Hitpoints)) {
						var hpComp = converterItem.GetComponent<Hitpoints>(CId.Hitpoints);
						converterComponent.hitpoints = hpComp.amount;
					}
					converterComponent.id = converterItem.GetComponent<ConverterType>(CId.ConverterType).id;
				}
			}
		}

		/// <summary>
		/// An index of -1 means the neighbour lies off the board. This method treats that as
		/// blocking, unlike IsBlocking.
		/// </summary>
		private bool IsBlockingOrEdgeOfBoard(int index) {
			if (index == -1) {
				return true;
			}
			var items = board.GetItemsAt(index);

			for (var i = items.Count - 1; i >= 0; i--) {
				if (items[i].HasComponent(CId.Blocking)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Off-board indices count as not blocking here. Otherwise, any layer with a Blocking
		/// component blocks the cell.
		/// </summary>
		private bool IsBlocking(int index) {
			if (index > -1) {
				var items = board.GetItemsAt(index);

				for (var i = items.Count - 1; i >= 0; i--) {
					if (items[i].HasComponent(CId.Blocking)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The entry at position 1 of the cell's layer stack must be Movable, and a SwapBlocking
		/// component on any layer vetoes the move.
		/// </summary>
		private bool IsMovable(int index) {
			var items = board.GetItemsAt(index);
			if (!items[1].HasComponent(CId.Movable)) {
				return false;
			}

			for (var i = items.Count - 1; i >= 0; i--) {
				if (items[i].HasComponent(CId.SwapBlocking)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Adds an anchor step at the cell's screen position and the current step's start time, but
		/// only when the path is still empty.
		/// </summary>
		private void EnsureMovePath(Entity item, int index) {
			var movePath = item.EnsureComponent<MovePath>(CId.MovePath);
			if (!movePath.hasSteps) {
				var pos = board.GetScreenPos(index);
				movePath.AddStep(pos, currentTimeStamp, BoardNeighbors.NONE);
			}
		}

		/// <summary>
		/// The move duration shrinks by 0.5% per level, capped at level 60. For example, level 20
		/// gives 1 - 0.005*20 = 0.9, and level 60 or higher gives 0.7.
		/// </summary>
		private float GetMoveFactorByLevel() {
			// levels above 60 share the move duration of level 60
			var levelX = Mathf.Min(user.maxLevelIndex, 60);
			
			// When moveSpeedFlag is set, the fastest factor, 0.7, is used regardless of level.
			levelX = settings.moveSpeedFlag ? 60 : levelX;
			
			var percentageResult = 0.0050000004f;
			return 1f - (percentageResult * levelX);
		}

		/// <summary>
		/// Appends the step that carries the item to targetIndex by nextTimeStamp. A beam is
		/// expanded into an appearance just north of the target followed by a one-cell drop.
		/// </summary>
		private void AddStep(Entity item, int targetIndex, int direction, int fallingItems) {
			var pos = board.GetScreenPos(targetIndex);

			var movePath = item.GetComponent<MovePath>(CId.MovePath);
			// The start delay is set only once per path, from the first move. It is capped at 3
			// units; for example, fallingItems 5 with moveDuration 0.2 and factor 1 gives
			// 3*0.2*0.3 = 0.18.
			if (!movePath.hasDelay) {
				movePath.delay = Math.Min(3, fallingItems) * settings.moveDuration * GetMoveFactorByLevel() * DELAY_FACTOR;
			}

			if (direction == BoardNeighbors.BEAM) {
				var northIndex = board.GetNeighborIndex(targetIndex, BoardNeighbors.NORTH);
				var northPos = board.GetScreenPos(northIndex);

				var lastStep = movePath.lastStep;
				// If the item's last step ended before this step starts, a hold at that last
				// position is added first, so the item waits there before the beam instead of
				// sliding toward the portal.
				if (lastStep != null && lastStep.targetTime < currentTimeStamp) {
					movePath.AddStep(lastStep.targetPosition, currentTimeStamp, BoardNeighbors.NONE);
				}

				movePath.AddStep(northPos, currentTimeStamp, BoardNeighbors.BEAM);
				// After the beam appearance, the remaining move is animated as an ordinary
				// southward fall.
				direction = BoardNeighbors.SOUTH;
			}

			movePath.AddStep(pos, nextTimeStamp, direction);
		}

		/// <summary>
		/// True if any layer at the index carries the component.
		/// </summary>
		private bool HasComponentAt(int index, int cid) {
			var items = board.GetItemsAt(index);

			for (var i = items.Count - 1; i >= 0; i--) {
				if (items[i].HasComponent(cid)) {
					return true;
				}
			}
			return false;
		}

		private bool IsDroppableOnExit(int index) {
			var field = board.GetItemAt(LayerId.Fields, index);
			var item = board.GetItemAt(LayerId.Items, index);
			return field.HasComponent(CId.Exit) && item.HasComponent(CId.Droppable);
		}
		
		[Inject]
		public IConnections connections { get; set; }
		
		/// <summary>
		/// Checks every portal exit, scanning from the highest index down.
		/// </summary>
		private void ProcessBeaming()
		{
			for (var i = board.count - 1; i >= 0; i--) {
				if (HasComponentAt(i, CId.PortalExit)) {
					CheckPortalExitAt(i);
				}
			}
		}

		/// <summary>
		/// When the cell south of a portal exit is empty, the movable item directly north of the
		/// linked entrance is moved through the portal into that cell.
		/// </summary>
		private void CheckPortalExitAt(int exitIndex)
		{
			var southIndex = board.GetNeighborIndex(exitIndex, BoardNeighbors.SOUTH);
			var southItem = board.GetItemAt(LayerId.Items, southIndex);

			if (southItem.HasComponent(CId.Empty)){
				var connectionIndex = connections.GetConnection(LayerId.Covers, exitIndex);
				var northOfConnectionIndex = board.GetNeighborIndex(connectionIndex, BoardNeighbors.NORTH);
				var northOfConnectionItem = board.GetItemAt(LayerId.Items, northOfConnectionIndex);
				
				// The source must be a real, movable item that has not already moved this step.
				if (!northOfConnectionItem.HasComponent(CId.Empty)
				    && IsMovable(northOfConnectionIndex) && !_movedItems.Contains(northOfConnectionItem)) {
					MoveItems(southItem, northOfConnectionItem, BoardNeighbors.BEAM);
				}
			}
		}

		[Inject]
		public RefillGemSignal refillGem { get; set; }

		[Inject]
		public IItemFactory factory { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public AddMovesFlyUISignal addMovesFlyUI { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		/// <summary>
		/// Clears the flags, then flood-fills downward from every spawning field. The array is
		/// reallocated only when the board size changes.
		/// </summary>
		private void InitIsReachable() {
			if (isReachable == null || isReachable.Length != board.count) {
				isReachable = new bool[board.count];
			}

			for (var i = 0; i < isReachable.Length; i++) {
				isReachable[i] = false;
			}

			foreach (var index in board.allIndices) {
				var field = board.GetItemAt(LayerId.Fields, index);

				if (field.HasComponent(CId.Spawning)) {
					isReachable[index] = true;
					MarkReachableFields(index, BoardNeighbors.SOUTH);
				}
			}
		}

		/// <summary>
		/// Stops at off-board, already visited or blocking cells. Ordinary cells spread to the
		/// south-west, south and south-east.
		/// </summary>
		private void MarkReachableFields(int prevIndex, int direction) {
			var index = board.GetNeighborIndex(prevIndex, direction);
			if (index == -1 || isReachable[index] || IsBlocking(index)) {
				return;
			}

			var cover = board.GetItemAt(LayerId.Covers, index);
			// A portal entrance is entered only from directly above. Reachability then continues
			// straight south from the linked exit, and a diagonal arrival marks nothing.
			if (cover.HasComponent(CId.PortalEntrance)) {
				if (direction == BoardNeighbors.SOUTH) {
					isReachable[index] = true;

					var outIndex = FindPortalExitIndex(index);
					isReachable[outIndex] = true;

					MarkReachableFields(outIndex, BoardNeighbors.SOUTH);
				}
				return;
			}

			var item = board.GetItemAt(LayerId.Items, index);
			// Windows also pass reachability straight down only; items do not spread diagonally
			// out of a window.
			if (item.HasComponent(CId.Window)) {
				if (direction == BoardNeighbors.SOUTH) {
					isReachable[index] = true;

					MarkReachableFields(index, BoardNeighbors.SOUTH);
				}
				return;
			}

			isReachable[index] = true;
			MarkReachableFields(index, BoardNeighbors.SOUTH_WEST);
			MarkReachableFields(index, BoardNeighbors.SOUTH);
			MarkReachableFields(index, BoardNeighbors.SOUTH_EAST);
		}

		/// <summary>
		/// Finds the portal exit cover whose Connection id matches the entrance's id. It returns -1
		/// when the entrance has no Connection or no exit matches.
		/// </summary>
		private int FindPortalExitIndex(int index) {
			var entranceCover = board.GetItemAt(LayerId.Covers, index);
			var connectionComponent = entranceCover.GetComponent<Connection>(CId.Connection);

			if (connectionComponent != null) {
				var id = connectionComponent.id;
				foreach (var i in board.allIndices) {
					var exitCover = board.GetItemAt(LayerId.Covers, i);
					if (exitCover.HasComponent(CId.PortalExit)) {
						var exitConenctionComponent = exitCover.GetComponent<Connection>(CId.Connection);
						if (exitConenctionComponent != null && exitConenctionComponent.id == id) {
							return i;
						}
					}
				}
			}
			return -1;
		}

		private void InitFallingItemsCount() {
			fallingItemsCountInColumn = new int[board.width];
		}

		private void ResetFallingItemsCount() {
			for (var i = 0; i < fallingItemsCountInColumn.Length; i++) {
				fallingItemsCountInColumn[i] = 0;
			}
		}

		private void ResetLastUsedDirection() {
			lastUsedDirectionIndexForIndex = new int[board.count];
			for (var i = 0; i < lastUsedDirectionIndexForIndex.Length; i++) {
				lastUsedDirectionIndexForIndex[i] = 0;
			}
		}

		/// <summary>
		/// The scan order alternates with step parity: odd steps run bottom-left first and even
		/// steps bottom-right first. This alternates which of two competing cells claims a shared
		/// item first.
		/// </summary>
		private void ProcessFalling() {
			var indices = _step % 2 != 0 ? board.allIndicesByScreenPositionBottomLeftToTop : board.allIndicesByScreenPositionBottomRightToTop;
		
			foreach (var index in indices) {
				HandleItemsAt(index);
			}
		}

		/// <summary>
		/// For an empty, non-blocked cell, picks which of its three upper neighbours (north-west,
		/// north or north-east) to pull from, and in what order, then tries each until one move
		/// succeeds.
		/// </summary>
		private void HandleItemsAt(int index) {
			var item = board.GetItemAt(LayerId.Items, index);

			if (item.HasComponent(CId.Empty) && !IsBlocking(index)) {
				var startDirectionIndex = 1;
				ignoreList.Clear();

				var moved = false;
				var canTakeFromSides = CanTakeItemsFromSides(index);
				// A diagonal counts as blocked when it is off the board, blocking, or has a block
				// edge toward its own north neighbour.
				var hasBlockerSouth = IsBlockingOrEdgeOfBoard(board.GetNeighborIndex(index, BoardNeighbors.SOUTH));
				var hasBlockerSW = IsBlockingOrEdgeOfBoard(board.GetNeighborIndex(index, BoardNeighbors.SOUTH_WEST))
									|| IsHaveBlockEdgeBeSideUP(board.GetNeighborIndex(index, BoardNeighbors.SOUTH_WEST));
				var hasBlockerSE = IsBlockingOrEdgeOfBoard(board.GetNeighborIndex(index, BoardNeighbors.SOUTH_EAST))
									|| IsHaveBlockEdgeBeSideUP(board.GetNeighborIndex(index, BoardNeighbors.SOUTH_EAST));
				// A blocker at the south-west excludes direction index 2, and a blocker at the
				// south-east excludes index 0.
				if (hasBlockerSW) {
					ignoreList.Add(2);
				}
				if (hasBlockerSE) {
					ignoreList.Add(0);
				}
				var ignoreCount = ignoreList.Count;
				// With no diagonal blocker and no right to take from the sides, the cell pulls
				// straight down only, unless the cell to its north has a block edge in direction
				// 3. In that case it alternates.
				switch (ignoreCount) {
					case 0: // no diagonal blocker
						if (!canTakeFromSides) {
							if (levelList.level.HaveBlockEdgeDir(board.GetNeighborIndex(index, BoardNeighbors.NORTH), 3)) {
								//alternate falling direction
								startDirectionIndex = lastUsedDirectionIndexForIndex[index] + 1;
							} else {
								startDirectionIndex = 1;
								ignoreList.Add(2);
								ignoreList.Add(0);
							}
						} else {
							//alternate falling direction
							startDirectionIndex = lastUsedDirectionIndexForIndex[index] + 1;
						}
						break;
					case 1: // diagonal blocker on one side
						//alternate falling direction
						startDirectionIndex = lastUsedDirectionIndexForIndex[index] + 1;
						
						// With one side blocked and side-taking allowed, the search starts at the
						// side that was excluded, and all directions are opened again.
						if (canTakeFromSides) {
							startDirectionIndex = ignoreList[0] == 0 ? 2 : 0;
							ignoreList.Clear();
						}
						break;
					case 2: //diagonal blocker in SW AND in SE:
						//Allow tacking from diagonal Items 
						ignoreList.Clear();
						startDirectionIndex = lastUsedDirectionIndexForIndex[index] + 1;
						break;
				}
				
				
				// Without side-taking, a diagonal is excluded when its lower-side neighbour holds
				// Glue or its index is 0 or less.
				if (!canTakeFromSides) {
					var indexSW = board.GetNeighborIndex(index, BoardNeighbors.SOUTH_WEST);
					var indexSE = board.GetNeighborIndex(index, BoardNeighbors.SOUTH_EAST);
					var glueSW = indexSW <= 0 || HasComponentAt(indexSW, CId.Glue);
					var glueSE = indexSE <= 0 || HasComponentAt(indexSE, CId.Glue);
					
					if (glueSW) {
						ignoreList.Add(0);
					}
					if (glueSE) {
						ignoreList.Add(2);
					}
				}
				
				// Stops after the first successful move, so each empty cell is filled by at most
				// one item per pass.
				for (var i = 0; i < 3 && !moved; i++) {
					// Adding the array length keeps the sum non-negative before the modulo. For
					// example, a last-used index of 1 gives the order north-east, north-west,
					// north, and a last-used index of 2 gives north-west, north, north-east.
					var directionIndex = (startDirectionIndex + posssibleFallingDirections.Length + i) % posssibleFallingDirections.Length;
					var direction = posssibleFallingDirections[directionIndex];
					var northIndex = board.GetNeighborIndex(index, direction);

					if (!ignoreList.Contains(directionIndex)) {
						// A source is skipped only when it lies at an index above 0 and carries
						// both Exit and Slipping.
						if (northIndex <= 0 || !HasComponentAt(northIndex, CId.Exit) || !HasComponentAt(northIndex, CId.Slipping)) {
							moved = TryToMove(index, item, direction, directionIndex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Allows diagonal pulls when straight supply from above is cut. That is the case when the
		/// north cell is unreachable from spawners, or when the column above has a block edge
		/// between consecutive cells or a cell edged toward both upper diagonals.
		/// </summary>
		private bool CanTakeItemsFromSides(int index) {
			var north = board.GetNeighborIndex(index, BoardNeighbors.NORTH);
			var isBlockEdge = false;
			var haveBlock = false;
			
			var item = north;
			var itemNbr = index;
			// Walks up the column until it reaches the board edge or hits one of the two edge
			// conditions.
			while (item != -1) {
				isBlockEdge = HaveBlockEdge(item, itemNbr);

				if (isBlockEdge) break;

				var neighborNE = board.GetNeighborIndex(item, BoardNeighbors.NORTH_EAST);
				var neighborNW = board.GetNeighborIndex(item, BoardNeighbors.NORTH_WEST);

				// The south-east result is combined with AND into the south-west check, so both
				// diagonals must be edged for the walk to stop there.
				if (neighborNE != -1) {
					haveBlock = HaveBlockEdge(item, neighborNE);
				}

				if (neighborNW != -1){
					haveBlock = haveBlock && HaveBlockEdge(item, neighborNW);
				}
				
				if (haveBlock) break;

				itemNbr = item;
				item = board.GetNeighborIndex(item, BoardNeighbors.NORTH);
			}
			
			// A cell with no north neighbour never takes from the sides.
			return north != -1 && (!isReachable[north] || isBlockEdge || haveBlock);
		}
		/// <summary>
		/// True if the cell has a block edge toward its own north neighbour.
		/// </summary>
		private bool IsHaveBlockEdgeBeSideUP(int index) {
			return HaveBlockEdge(index,board.GetNeighborIndex(index, BoardNeighbors.NORTH));
		}

		/// <summary>
		/// Looks up the cell holding the edge data between two cells. It parses that cell's level
		/// entry as a bitmask and tests bit 1, 2 or 4 for directions 2, 3 or 4; any other direction
		/// yields false.
		/// </summary>
		private bool HaveBlockEdge(int index, int neighber) {
			var result = false;

			int dir;
			var edgeNeighbor = board.FindBlockEdgeNeighbor(index, neighber,out dir);
		
			if (edgeNeighbor != -1) {
				var x = board.GetGridX(edgeNeighbor);
				// The grid row is shifted by scrollOffset before the lookup into the level's
				// block-edge data.
				var y = board.GetGridY(edgeNeighbor) + board.scrollOffset;
				var dirBlock = Int32.Parse(levelList.level.GetFromBlockEdge(x, y));
				switch (dir) {
					case 2:
						if ((dirBlock & 1) > 0) {
							result = true;
						}
						break;
					case 3:
						if ((dirBlock & 2) > 0) {
							result = true;
						}
						break;
					case 4:
						if ((dirBlock & 4) > 0) {
							result = true;
						}
						break;
				}

			}
			return result;
		}

		/// <summary>
		/// Tries to move the item found in direction dir from the empty cell into it. On success,
		/// it records dirIndex for alternation and returns true.
		/// </summary>
		private bool TryToMove(int index, Entity item, int dir, int dirIndex) {
			var neighbor = board.GetNeighborIndex(index, dir);
			if (neighbor > -1) {
				var nextItem = board.GetItemAt(LayerId.Items, neighbor);

				var north = index;

				// An item that has already moved this step cannot be pulled again.
				if (!_movedItems.Contains(nextItem)) {
					// When pulling straight down, window cells are skipped upward. The search
					// gives up on a block edge between consecutive cells or at the board edge.
					while (dir == BoardNeighbors.NORTH && HasComponentAt(neighbor, CId.Window)) {
						if (board.HaveBlockEdge(north, neighbor)) {
							return false;
						}
						north = neighbor;
						neighbor = board.GetNeighborIndex(neighbor, dir);
						if(neighbor < 0) { return false;}
						nextItem = board.GetItemAt(LayerId.Items, neighbor);
					}

					//Spawn from new Tile
					if (dir == BoardNeighbors.NORTH && HasComponentAt(neighbor, CId.Spawning)) {
						// A spawning cell supplies a fresh gem through refillGem, and that gem
						// then falls south into the empty cell.
						refillGem.Dispatch(nextItem);

						MoveItems(item, nextItem, BoardNeighbors.SOUTH);
						lastUsedDirectionIndexForIndex[index] = dirIndex;
						return true;
					}

					if (IsMovable(neighbor) ) {
						var blockEdge = false;
						int dir2;
						// A block edge between the empty cell and the source cancels the move,
						// using the same bitmask test as HaveBlockEdge.
						var edgeNeighbor = board.FindBlockEdgeNeighbor(index, neighbor, out dir2);
					
						if (edgeNeighbor != -1) {
							var x = board.GetGridX(edgeNeighbor);
							var y = board.GetGridY(edgeNeighbor) + board.scrollOffset;
							var dirBlock = Int32.Parse(level.GetFromBlockEdge(x, y));
						
							switch (dir2) {
								case 2:
									if ((dirBlock & 1) > 0) {
										blockEdge = true;
									}
									break;
								case 3:
									if ((dirBlock & 2) > 0) {
										blockEdge = true;
									}
									break;
								case 4:
									if ((dirBlock & 4) > 0) {
										blockEdge = true;
									}
									break;
							}
							
						}
						
						if (!blockEdge){
							// The recorded direction is the one the item travels, which is the
							// opposite of where it came from.
							MoveItems(item, nextItem, BoardNeighbors.OPPOSITE_OF(dir));
							lastUsedDirectionIndexForIndex[index] = dirIndex;
							return true;
						}
					}
				}
				
			}
			return false;
		}

		private bool IsCreator(int index) {
			var field = board.GetItemAt(LayerId.Fields, index);
			return field.HasComponent(CId.Creator);
		}

		private void HandleNeighborAt(Entity item, int index) {
			if (SwappingWithSlippery(index)) {
				return;
			}

			var northIndex = board.GetNeighborIndex(index, BoardNeighbors.NORTH);

			if (northIndex >= 0) {
				var northNeighbor = board.GetItemAt(LayerId.Items, northIndex);
				if (_movedItems.Contains(northNeighbor)) {
					return;
				}

				if (HasComponentAt(northIndex, CId.Spawning)) {
					refillGem.Dispatch(northNeighbor);

					MoveItems(item, northNeighbor, BoardNeighbors.SOUTH);
				} else if (!northNeighbor.HasComponent(CId.Empty)) {
					if (northNeighbor.HasComponent(CId.Window)) {
						HandleNeighborAt(item, northIndex);
					} else if (IsMovable(northIndex)) {
						MoveItems(item, northNeighbor, BoardNeighbors.SOUTH);
					}
				}
			}
		}

		/// <summary>
		/// Outside creator fields, the two upper diagonals are tried in an order that alternates
		/// with step parity. A slipping neighbour slides into the cell when the cell below it is
		/// off the board or slippery.
		/// </summary>
		private bool SwappingWithSlippery(int index) {
			if (!IsCreator(index)) {
				for (int i = 0, count = _directions.Count; i < count; i++) {
					var direction = _directions[(i + _step) % 2];

					var neighborIndex = board.GetNeighborIndex(index, direction);
					if (neighborIndex >= 0) {
						var neighbor = board.GetItemAt(LayerId.Items, neighborIndex);
						if (!_movedItems.Contains(neighbor) && neighbor.HasComponent(CId.Slipping) && !IsDroppableOnExit(neighborIndex)) {
							var southIndex = board.GetNeighborIndex(neighborIndex, BoardNeighbors.SOUTH);
							if (southIndex == -1 || HasComponentAt(southIndex, CId.Slippery)) {
								var item = board.GetItemAt(LayerId.Items, index);
								MoveItems(item, neighbor, BoardNeighbors.OPPOSITE_OF(direction));
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Before a view is removed, an item with AddMovesByHit launches its extra-moves UI from a
		/// point 1.4 units above its cell. The view is then removed after the DelayDestroy delay.
		/// </summary>
		private void RemoveView(Entity item) {
			if (item.HasComponent(CId.ViewComponent)) {
				var viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
				if (viewComponent.view != null) {
					if (item.HasComponent(CId.AddMovesByHit)){
						var addMoves = item.EnsureComponent<AddMovesComponent>(CId.AddMoves);
						var boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
						var spawnPos = board.GetScreenPos(boardPosition.index);
						spawnPos.y += 1.4f;
						var screenPos = UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(spawnPos));
						screenPos.z = 0;
						
						addMovesFlyUI.Dispatch(screenPos, addMoves.moves, round, updateGameUI);
						item.RemoveComponent(CId.AddMovesByHit);
					}
					var view = viewComponent.view;
					var delayComponent = item.EnsureComponent<Delay>(CId.DelayDestroy);
					view.Remove(delayComponent.delay);
					viewComponent.view = null;
				}
			}
		}

		private int FindPortalEntranceFor(string connectionId) {
			for (var i = 0; i < board.count; i++) {
				var item = board.GetItemAt(LayerId.Covers, i);
				if (item.HasComponent(CId.PortalEntrance) && item.GetComponent<Connection>(CId.Connection).id == connectionId) {
					return i;
				}
			}
			return -1;
		}

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IEntityCache entityCache { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }
		
		[Inject]
		public IItemHelper itemHelper { get; set; }

		[PostConstruct]
		public void InitMergeMap() {
			// The table is symmetric, so the argument order does not change the merge result.
			_mergeMap = new Dictionary<ItemTypeId, IDictionary<ItemTypeId, string>> {
				{
					ItemTypeId.Bomb, new Dictionary<ItemTypeId, string> {
						{ItemTypeId.Bomb, "B"},
						{ItemTypeId.Bullet, "Z"},
						{ItemTypeId.Rainbow, "Y"}
					}
				},
				{
					ItemTypeId.Bullet, new Dictionary<ItemTypeId, string> {
						{ItemTypeId.Bomb, "Z"},
						{ItemTypeId.Bullet, "S"},
						{ItemTypeId.Rainbow, "X"}
					}
				},
				{
					ItemTypeId.Rainbow, new Dictionary<ItemTypeId, string> {
						{ItemTypeId.Bomb, "Y"},
						{ItemTypeId.Bullet, "X"},
						{ItemTypeId.Rainbow, "R"}
					}
				},
			};
		}

		private void ProcessMerging() {
		}

		private void MergeItems(Entity item, Entity neighbor) {
			var itemTypeId = item.GetComponent<ItemType>(CId.ItemType).id;
			var neighborTypeId = neighbor.GetComponent<ItemType>(CId.ItemType).id;
			
			item.EnsureComponent<DelayedMerging>(CId.DelayedMerging).AddStep(nextTimeStamp, "o");
			var mergedType = GetMergedType(itemTypeId, neighborTypeId);
			neighbor.EnsureComponent<DelayedMerging>(CId.DelayedMerging).AddStep(nextTimeStamp, mergedType);
			
			neighbor.RemoveComponent(CId.AutoMerging);
			if (item.HasComponent(CId.Companion_Skill_Add) || neighbor.HasComponent(CId.Companion_Skill_Add)) {
				neighbor.EnsureComponent(CId.Companion_Skill_Add);
			}
			roundStats.supersMerged += 1;
		}

		private string GetMergedType(ItemTypeId typeA, ItemTypeId typeB) {
			var type = "";
			if (_mergeMap.ContainsKey(typeA)) {
				var typeMap = _mergeMap[typeA];
				if (typeMap.ContainsKey(typeB)) {
					type = typeMap[typeB];
				}
			}
			return type;
		}

		/// <summary>
		/// For each column, in an order that alternates with step parity, the scan waits for a
		/// blocker. It then lets the following empty non-creator cells pull an item diagonally, and
		/// resets at the first filled cell that is not a window.
		/// </summary>
		private void ProcessTrickling() {
			var direction = _step % 2;
			var width = board.width;
			var height = board.height;
			for (var i = 0; i < width; i++) {
				var x = direction > 0 ? i : width - 1 - i;
				var state = TrickleState.LookForBlocker;

				for (var y = 0; y < height; y++) {
					var index = board.GetIndex(x, y);
					var blocking = IsBlocking(index);

					switch (state) {
						case TrickleState.LookForBlocker:
							if (blocking) {
								state = TrickleState.LookForTrickling;
							}
							break;
						case TrickleState.LookForTrickling:
							var item = board.GetItemAt(LayerId.Items, index);
							if (!blocking) {
								if (item.HasComponent(CId.Empty) && !IsCreator(index)) {
									if (CheckTricklingNeighbors(index)) {
										state = TrickleState.LookForBlocker;
									}
								} else if (!item.HasComponent(CId.Window)){
									state = TrickleState.LookForBlocker;
								}
							}
							break;
					}
				}
			}
		}

		private bool CheckTricklingNeighbors(int emptyIndex) {
			for (int i = 0; i < _directions.Count; i++) {
				var direction = _directions[(i + _step) % 2];
				var neighborIndex = board.GetNeighborIndex(emptyIndex, direction);
				if (neighborIndex >= 0 && CanTrickle(neighborIndex)) {
					var emptyItem = board.GetItemAt(LayerId.Items, emptyIndex);
					var movableItem = board.GetItemAt(LayerId.Items, neighborIndex);
					MoveItems(emptyItem, movableItem, BoardNeighbors.OPPOSITE_OF(direction));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A source can trickle only if it has not moved this step, is movable, and is not a
		/// droppable item sitting on an exit.
		/// </summary>
		private bool CanTrickle(int index) {
			var neighbor = board.GetItemAt(LayerId.Items, index);
			if (_movedItems.Contains(neighbor)) {
				return false;
			}

			return !IsDroppableOnExit(index) && IsMovable(index);
		}
	}
}
