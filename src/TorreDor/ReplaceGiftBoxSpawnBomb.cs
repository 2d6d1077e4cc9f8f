/*
 * Turns normal gems into change-type spawn items and flies each one in from the move start. Unless
 * the skill targets randomly, the tapped cell is the first target. AddFlyIndices receives param_1
 * as its count for further targets from GetNormalGems. param_2, parsed as a ColorId, sets the
 * item's color. param_3, split on commas, becomes the list of spawn ids.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
    public class ReplaceGiftBoxSpawnBomb : SkillPlaceSpecialCompanion {
        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index) {
            InitSpecial(null, index);
            skillType = CompanionTypeId.S_ReplaceGiftBoxSpawnBomb;
        }

        protected override void InitSpecial(Entity item, int index) {
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            var count = skill.param_1;
            int ratio = skill.param_2;
            string bomb_skill_name = skill.param_3;
            bool target_random = skill.isTargetRandom > 0;
            var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            List<int> endIndices = new List<int>();
            GetNormalGems(items, endIndices);

            List<int> flyIndices = new List<int>();
            if (!target_random) {
                flyIndices.Add(index);
            }

            AddFlyIndices(endIndices, flyIndices, count);
            int endIndex = 0;
            for (int i = 0; i < flyIndices.Count; i++) {
                endIndex = flyIndices[i];
                Entity targetItem = board.GetItemAt(LayerId.Items, endIndex);
                // The color is parsed from the decimal text of param_2 on each pass, so every
                // target gets the same color.
                ColorId new_ratio = Alsanor.Utils.EnumUtils.ParseEnum<ColorId>(ratio.ToString());
                targetItem = RemoveItem(endIndex);
                // A fresh list is built for each target, so each item owns its own list. Example:
                // "a,b" becomes ["a","b"].
                List<string> bomb_ids = new List<string>(bomb_skill_name.Split(','));
                itemFactory.InitSpawnItemChangeType(targetItem, GetMoveStartIndex(), new_ratio);
                targetItem.AddComponent(CId.Companion_Skill_Add);
                targetItem.AddComponent<SpawnItemByChangeType>(CId.SpawnItemByChangeType).spawnItemIDs = bomb_ids;

                AddMoveAnimation(targetItem, endIndex, GetMoveDelay(i));
            }
        }

        protected override void EnterHandleItemsPhase() {
            phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
