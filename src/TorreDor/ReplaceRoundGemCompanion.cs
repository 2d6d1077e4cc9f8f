/*
 * Turns the chosen cell and each of its neighbours into Color5 normal gems when they are eligible.
 * An item is eligible when it has ItemColor, is not a Key, and IsStopDestroying does not hold for
 * its cell. CanPlaceSpecial applies this test to the chosen cell, and AddSpecial repeats it for
 * every cell in the group before calling InitSpecial.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
    public class ReplaceRoundGemCompanion : SkillPlaceSpecialCompanion {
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
            IList<int> neighbors = board.GetNeighborIndices(_index);
            // The chosen cell is appended only when the neighbour list lacks it, so it is
            // processed exactly once.
            if (!neighbors.Contains(_index)) {
                neighbors.Add(_index);
            }


            // Every replacement uses GetMoveDelay(0), so all the new gems fly in together.
            for (int i = 0; i < neighbors.Count; i++) {
                index = neighbors[i];

                item = board.GetItemAt(LayerId.Items, index);
                Entity cover = board.GetItemAt(LayerId.Covers, index);

                if (!itemHelper.IsStopDestroying(index) && item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Key)) {
                    InitSpecial(item, index);
                }
            }
        }

        protected override void InitSpecial(Entity item, int index) {
            skillType = CompanionTypeId.S_ReplaceRoundBlueGem;
            Entity _item = RemoveItem(index);
            itemFactory.InitNormalGem(_item, GetMoveStartIndex(), ColorId.Color5);
            _item.AddComponent(CId.Companion_Skill_Add);

            AddMoveAnimation(_item, index, GetMoveDelay(0));
        }
    }
}
