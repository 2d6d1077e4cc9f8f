/*
 * Performs at most one automatic merge of two auto-merging special items per run, then enters the
 * AutoMerge phase. ProcessMerging walks the item layer from the last index down and picks the
 * first eligible item whose north-side neighbour can merge with it. MergeItems schedules delayed
 * merge steps using the type table built by InitMergeMap. An empty entity then takes the
 * neighbour's old cell, and MoveItems animates the neighbour into the item's cell through its
 * MovePath. Execute enters the phase whether or not a merge happened.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor {
	public class EnterAutoMerge : EnterPhase {
	
		/// <summary>
		/// Only these three directions are tried. Shuffle is called on this shared list without
		/// using a return value, so the try order is whatever it leaves in the field.
		/// </summary>
		IList<int> _mergeDirections = new List<int> {
            BoardNeighbors.NORTH_WEST, 
            BoardNeighbors.NORTH, 
            BoardNeighbors.NORTH_EAST
        };
	
		/// <summary>
		/// The outer key is the item's type and the inner key is the neighbour's type. The value is
		/// the result code that is passed to DelayedMerging.
		/// </summary>
		IDictionary<ItemTypeId, IDictionary<ItemTypeId, string>> _mergeMap;

        [Inject] public IItemFactory itemFactory { get; set; }
        [Inject] public IEntityCache entityCache { get; set; }
        [Inject] public IRoundStats roundStats { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IObjectives objectives { get; set; }
        [Inject] public IItemHelper itemHelper { get; set; }
        [Inject] public IBoard board { get; set; }
        [Inject] public ISettings settings { get; set; }

        /// <summary>
        /// Both time stamps read settings.moveDuration on every access, so a changed setting
        /// applies to the next step added.
        /// </summary>
        float currentTimeStamp { 
            get {
                return settings.moveDuration;
            }
        }

        float nextTimeStamp { 
            get {
                return settings.moveDuration;
            }
        }

        /// <summary>
        /// Runs once after injection, before Execute can use the table.
        /// </summary>
        [PostConstruct]
        public void InitMergeMap() {
            _mergeMap = new Dictionary<ItemTypeId, IDictionary<ItemTypeId, string>> {
                { ItemTypeId.Bomb, new Dictionary<ItemTypeId, string>() },
                { ItemTypeId.Bullet, new Dictionary<ItemTypeId, string>() },
                { ItemTypeId.Rainbow, new Dictionary<ItemTypeId, string>() }
            };

            var bombRow = _mergeMap[ItemTypeId.Bomb];
            var bulletRow = _mergeMap[ItemTypeId.Bullet];
            var rainbowcolumn = _mergeMap[ItemTypeId.Rainbow];

            bombRow[ItemTypeId.Bomb] = "B";
            // Each mixed pair is written in both rows, so the table is symmetric: Bomb next to
            // Bullet and Bullet next to Bomb both give "Z".
            bombRow[ItemTypeId.Bullet] = bulletRow[ItemTypeId.Bomb] = "Z";
            bombRow[ItemTypeId.Rainbow] = rainbowcolumn[ItemTypeId.Bomb] = "Y";

            bulletRow[ItemTypeId.Bullet] = "S";
            bulletRow[ItemTypeId.Rainbow] = rainbowcolumn[ItemTypeId.Bullet] = "X";
            rainbowcolumn[ItemTypeId.Rainbow] = "R";
        }
		private void ProcessMerging()
		{
            // When super merging is off, nothing merges, but Execute still enters the phase.
            if (!level.superMergingEnabled) {
                return;
            }

			// The first pair that passes every check is merged and the method returns, so one call
			// merges at most one pair.
			for(int i = board.count - 1; i >= 0; i--) {
                var item = board.GetItemAt(LayerId.Items, i);
                
                // Activated items are skipped even if they can auto-merge.
                if(!item.HasComponent(CId.AutoMerging) || item.HasComponent(CId.Activated))
                    continue;

                if(itemHelper.IsCoverConstrain(i)) {
                    continue;
                }

                _mergeDirections.Shuffle();
                foreach(var dir in _mergeDirections) {
                    var neighbor = board.GetNeighbor(LayerId.Items, i, dir);
                    var neighborIndex = board.GetNeighborIndex(i, dir);

                    // MergeItems removes AutoMerging from the neighbour, so a merged result is not
                    // picked again on either side of a merge.
                    if(!neighbor.HasComponent(CId.AutoMerging)|| itemHelper.IsCoverConstrain(neighborIndex))
                        continue;

                    var blockRestrictionDirection = -1;
                    var blockRestrictionDownward = -1;
                    // When a block edge lies between the two cells, this returns that cell's index
                    // and writes a direction code. A return of -1 means no edge check is done.
                    var edgeNeighborIndex = board.FindBlockEdgeNeighbor(i, neighborIndex, out blockRestrictionDirection);
                    if (edgeNeighborIndex != -1) {
                        var blockEdgeNeighborX = board.GetGridX(edgeNeighborIndex);
                        // The row is shifted by scrollOffset before the level's block-edge data is
                        // read.
                        var blockEdgeNeighborY = board.GetGridY(edgeNeighborIndex) + board.scrollOffset;
                        var blockEdgeNeighborString = level.GetFromBlockEdge(blockEdgeNeighborX, blockEdgeNeighborY);
                        // The edge value is an integer bit mask held as a string. int.Parse throws
                        // FormatException if the string is not a whole number.
                        var blockEdge = int.Parse(blockEdgeNeighborString);
                        // Direction codes 2, 3 and 4 test bits 1, 2 and 4. For example, a mask of
                        // 5 blocks codes 2 and 4 but lets code 3 through. Any other code never
                        // blocks.
                        switch (blockRestrictionDirection) {
                            case 2:
                                if ((blockEdge & 1) > 0) {
                                    blockRestrictionDownward = 1;
                                }
                                break;
                            case 3:
                                if ((blockEdge & 2) > 0) {
                                    blockRestrictionDownward = 1;
                                }
                                break;
                            case 4:
                                if ((blockEdge & 4) > 0) {
                                    blockRestrictionDownward = 1;
                                }
                                break;
                        }
                    }
                    
                    // A blocked pair falls through to the next direction instead of ending the
                    // scan of this item.
                    if (blockRestrictionDownward != 1) {
    					MergeItems(item, neighbor);
                        // The empty entity starts at the item's index, and MoveItems swaps it into
                        // the neighbour's old cell so that cell is not left without an item.
                        var emptyBackItem = entityCache.CreateEntity();
                        itemFactory.InitEmptyItem(emptyBackItem, i, LayerId.Items);
    					MoveItems(emptyBackItem, neighbor, BoardNeighbors.OPPOSITE_OF(dir));
    					return;
                    }
                }
            }
        }
		/// <summary>
		/// Swaps the indexes of the two entities. The empty item is written straight into the
		/// movable item's old cell, while the movable item gets a path there from its old cell. For
		/// example, with the neighbour at 12 and the empty item at 20, the empty item ends at 12
		/// and the neighbour is animated to 20.
		/// </summary>
		private void MoveItems(Entity emptyItem, Entity movableItem, int direction) {
            var emptyItemPosition = emptyItem.GetComponent<BoardPosition>(CId.BoardPosition);
            var movableItemPosition = movableItem.GetComponent<BoardPosition>(CId.BoardPosition);
            
            var index1 = movableItemPosition.index;
            var index2 = emptyItemPosition.index;
            // Set new indexes
            emptyItemPosition.index = index1;
            movableItemPosition.index = index2;

            board.SetItemAt(LayerId.Items, emptyItem, emptyItemPosition.index);
            
            // Move things around
            var targetGridX = board.GetGridX(index1);

            // The start step must exist before the target step is appended.
            EnsureMovePath(movableItem, index1);
            AddStep(movableItem, index2, direction);

            // The movable item is registered at its new index only when that index lies on the
            // board.
            if(index2 >= 0 && index2 < board.count)
                board.SetItemAt(movableItemPosition.layerId, movableItem, index2);


		}

		/// <summary>
		/// Adds a start step only when the path is still empty, so an item that already has steps
		/// keeps its existing start.
		/// </summary>
		private void EnsureMovePath(Entity item, int index) {
			var movePath = item.EnsureComponent<MovePath>(CId.MovePath);
			if(!movePath.hasSteps) {
				Vector2 pos = board.GetScreenPos(index);
		
				movePath.AddStep(pos, currentTimeStamp, BoardNeighbors.NONE);
			}
		}

		private void AddStep(Entity item, int targetIndex, int direction) {
			Vector2 pos = board.GetScreenPos(targetIndex);
			var movePath = item.GetComponent<MovePath>(CId.MovePath);
            // A delay of one move duration is set only when the path has none.
            if(!movePath.hasDelay) {
				movePath.delay = settings.moveDuration;
			}
			// A BEAM move is split into an optional hold step, then a BEAM step at the cell north
			// of the target, then a final step to the target heading SOUTH.
			if (direction == BoardNeighbors.BEAM) {
				var neighborIndex = board.GetNeighborIndex(targetIndex, BoardNeighbors.NORTH);
				Vector2 neighborPos = board.GetScreenPos(neighborIndex);
				
				var lastStep = movePath.lastStep;
				// If the last step ended before the current time stamp, its position is repeated
				// at that time so the item waits there.
				if(lastStep != null && lastStep.targetTime < currentTimeStamp) {
					movePath.AddStep(lastStep.targetPosition, currentTimeStamp, BoardNeighbors.NONE);
				}
				
				movePath.AddStep(neighborPos, currentTimeStamp, BoardNeighbors.BEAM);
				direction = BoardNeighbors.SOUTH;
			}
			movePath.AddStep(pos, nextTimeStamp, direction);
		}
		
		/// <summary>
		/// The item gets a DelayedMerging step coded "o". The neighbour gets the merged code at the
		/// next time stamp and loses AutoMerging.
		/// </summary>
		private void MergeItems(Entity item, Entity neighbor) {
            var typeA = item.GetComponent<ItemType>(CId.ItemType).id;
            var typeB = neighbor.GetComponent<ItemType>(CId.ItemType).id;  
			

			var delayComp = item.EnsureComponent<DelayedMerging>(CId.DelayedMerging);
			delayComp.AddStep(currentTimeStamp, "o");
			
			var mergedType = GetMergedType(typeA, typeB);
			
			var neighborDelayComp = neighbor.EnsureComponent<DelayedMerging>(CId.DelayedMerging);
			neighborDelayComp.AddStep(nextTimeStamp, mergedType);
			neighbor.RemoveComponent(CId.AutoMerging);
				//add skill companion
				if(item.HasComponent(CId.Companion_Skill_Add) || neighbor.HasComponent(CId.Companion_Skill_Add))
				{
					// A companion skill on either side is carried onto the neighbour.
					neighbor.EnsureComponent(CId.Companion_Skill_Add);
				}
			// Counted once per merged pair.
			roundStats.supersMerged += 1;
		}
		
		/// <summary>
		/// Returns an empty string when either type has no entry, for example any type other than
		/// Bomb, Bullet or Rainbow.
		/// </summary>
		private string GetMergedType(ItemTypeId typeA, ItemTypeId typeB) {
			var res = "";
            if (_mergeMap.ContainsKey(typeA)) {
                var map = _mergeMap[typeA];
                if (map.ContainsKey(typeB)) {
                    res = map[typeB];
                }
            }
            return res;
		}
		
		public override void Execute() {
			// The merge runs first, so its components are already set when phases.Enter is called.
			ProcessMerging();
			Enter(PhaseType.AutoMerge);
		}
	}
}
