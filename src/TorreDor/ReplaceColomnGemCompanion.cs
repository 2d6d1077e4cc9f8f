/*
 * Turns each eligible item in the chosen cell's column into a Color4 normal gem. An item is
 * eligible when it has ItemColor, is not a Key, and IsStopDestroying does not hold for its cell.
 * CanPlaceSpecial applies this test to the chosen cell. AddSpecial walks north and then south from
 * that cell and applies the same test to every cell it collects. Each match goes to InitSpecial,
 * which re-creates the item and animates it in from the move start.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
    public class ReplaceColomnGemCompanion : SkillPlaceSpecialCompanion {
        protected override bool CanPlaceSpecial(int index) {
            Entity item = board.GetItemAt(LayerId.Items, index);
            Entity cover = board.GetItemAt(LayerId.Covers, index);

            if (!itemHelper.IsStopDestroying(index) && item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Key)) {
                return true;
            }

            return false;
        }

        protected override void AddSpecial(int _index) {
            Entity item = null;

            int index = 0;
            Dictionary<int, int> dir_indices = new Dictionary<int, int>();
            // The north walk already includes the start cell. The dictionary keys keep the south
            // walk from adding it a second time.
            CollectInDirection(_index, BoardNeighbors.NORTH, dir_indices);
            CollectInDirection(_index, BoardNeighbors.SOUTH, dir_indices);

            // Dictionary key order is not guaranteed, but every replacement uses GetMoveDelay(0),
            // so the order does not change the timing.
            List<int> endIndices = new List<int>(dir_indices.Keys);

            for (int i = 0; i < endIndices.Count; i++) {
                index = endIndices[i];

                item = board.GetItemAt(LayerId.Items, index);
                Entity cover = board.GetItemAt(LayerId.Covers, index);

                if (!itemHelper.IsStopDestroying(index) && item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Key)) {
                    InitSpecial(item, index);
                }
            }
        }

        // collect indices in the direction until the board edge is reached
        private void CollectInDirection(int start, int direction, Dictionary<int, int> dir_indices) {
            // The start cell is included. The walk ends when GetNeighborIndex returns a negative
            // index, which is how the edge is detected here.
            for (int index = start; index >= 0; index = board.GetNeighborIndex(index, direction)) {
                // The first direction to reach a cell is the one stored, but only the keys are
                // read later.
                if (!dir_indices.ContainsKey(index)) {
                    dir_indices[index] = direction;
                }
            }
        }

        protected override void InitSpecial(Entity item, int index) {
            skillType = CompanionTypeId.S_ReplaceColumnBlueGem;
            Entity _item = RemoveItem(index);
            itemFactory.InitNormalGem(_item, GetMoveStartIndex(), ColorId.Color4);
            _item.AddComponent(CId.Companion_Skill_Add);

            AddMoveAnimation(_item, index, GetMoveDelay(0));
        }
    }
}
