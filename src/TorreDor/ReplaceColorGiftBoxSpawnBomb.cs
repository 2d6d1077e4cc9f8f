/*
 * Turns normal gems into color gift boxes and flies each one in from the move start. Unless the
 * skill targets randomly, the tapped cell is the first target. AddFlyIndices receives param_1 as
 * its count for further targets from GetNormalGems. The box color comes from parsing param_2, and
 * each box gets a SpawnSet named by param_3.
 */
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;

namespace TorreDor {
    public class ReplaceColorGiftBoxSpawnBomb : SkillPlaceSpecialCompanion {
        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index) {
            InitSpecial(null, index);
            skillType = CompanionTypeId.S_ReplaceColorGiftBoxSpawnBomb;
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

            // count is param_1, passed as AddFlyIndices' count argument.
            AddFlyIndices(endIndices, flyIndices, count);
            int endIndex = 0;
            for (int i = 0; i < flyIndices.Count; i++) {
                endIndex = flyIndices[i];
                Entity targetItem = board.GetItemAt(LayerId.Items, endIndex);
                // The color is parsed from the decimal text of param_2 on each pass, so every box
                // gets the same color.
                ColorId ration = EnumUtils.ParseEnum<ColorId>(ratio.ToString());
                targetItem = RemoveItem(endIndex);
                itemFactory.InitColorGiftBox(targetItem, GetMoveStartIndex(), ration);
                targetItem.AddComponent(CId.Companion_Skill_Add);
                // param_3 is stored as each box's SpawnSet name.
                targetItem.AddComponent<SpawnSet>(CId.SpawnSet).spawnSetName = bomb_skill_name;

                AddMoveAnimation(targetItem, endIndex, GetMoveDelay(i));
            }
        }

        protected override void EnterHandleItemsPhase() {
            phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
