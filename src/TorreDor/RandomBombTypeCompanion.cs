/*
 * Places a skill-configured item on normal gems and flies each one in from the move start. param_3
 * holds a comma-separated list of item ids. param_1 and param_2 are weights in one random draw.
 * With one id, the draw decides whether one or two copies are placed. With several ids, it picks
 * which of the first two ids is placed once. Unless the skill targets randomly, the tapped cell
 * goes first in the target list. AddFlyIndices then adds more targets from the gems that
 * GetNormalGems gathers.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace TorreDor {
    public class RandomBombTypeCompanion : SkillPlaceSpecialCompanion {
        protected override void AddSpecial(int index) {
            InitSpecial(null, index);
            // skillType is set only after InitSpecial has already run.
            skillType = CompanionTypeId.S_ReplaceRandomBombActivity;
        }

        protected override void InitSpecial(Entity item, int index) {
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            var count = skill.param_3;
            string new_item;
            int ratio = skill.param_1;
            int normal_bomb = skill.param_2;
            bool target_random = skill.isTargetRandom > 0;
            string[] item_ids = skill.param_3.Split(',');
            int bomb_num = 1;
            if (item_ids.Length == 1) {
                new_item = item_ids[0];
                // Integer Random.Range excludes its upper bound, so this is true with chance
                // ratio/(ratio+normal_bomb). Example: with 3 and 1 the roll is 0 to 3; the values
                // 0 to 2 give one bomb and 3 gives two.
                if (Random.Range(0, ratio + normal_bomb) < ratio) {
                    bomb_num = 1;
                }
                else {
                    bomb_num = 2;
                }
            }
            else {
                // With two or more ids only item_ids[0] or item_ids[1] can be chosen, and exactly
                // one copy is placed.
                bomb_num = 1;
                if (Random.Range(0, ratio + normal_bomb) < ratio) {
                    new_item = item_ids[0];
                }
                else {
                    new_item = item_ids[1];
                }
            }

            var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            List<int> endIndices = new List<int>();
            GetNormalGems(items, endIndices);

            List<int> flyIndices = new List<int>();
            if (!target_random) {
                flyIndices.Add(index);
            }

            // bomb_num is passed to AddFlyIndices as its count argument.
            AddFlyIndices(endIndices, flyIndices, bomb_num);
            int endIndex = 0;
            for (int i = 0; i < flyIndices.Count; i++) {
                endIndex = flyIndices[i];
                Entity targetItem = board.GetItemAt(LayerId.Items, endIndex);
                // The entity returned by RemoveItem, not the one looked up just above, is the one
                // re-created as the new item.
                targetItem = RemoveItem(endIndex);
                initItem.Dispatch(targetItem, new_item, GetMoveStartIndex(),
                    new InitItemOptionsVO() { initFromLevelData = false });
                targetItem.AddComponent(CId.Companion_Skill_Add);

                // GetMoveDelay(i) gives each flight a delay based on its position in the target
                // list.
                AddMoveAnimation(targetItem, endIndex, GetMoveDelay(i));
            }
        }

        protected override void EnterHandleItemsPhase() {
            phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
