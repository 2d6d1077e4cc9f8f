/*
 * Turns normal gems into travel question boxes and flies each one in from the move start. The
 * tapped cell is never a target: AddSpecial passes index 0, and all targets come from
 * AddFlyIndices with param_1 as its count. param_2, parsed as a ColorId, gives every box its
 * color. param_3 becomes each box's SpawnSet name.
 */
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;

namespace TorreDor {
    public class ReplaceSkillQuestionCompanion_Travel : SkillPlaceSpecialCompanion {
        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index) {
            InitSpecial(null, 0);
            skillType = CompanionTypeId.S_ReplaceQuestionTravel;
        }

        protected override void InitSpecial(Entity item, int index) {
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            var count = skill.param_1;
            int new_color = skill.param_2;
            string setName = skill.param_3;
            var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            List<int> endIndices = new List<int>();
            GetNormalGems(items, endIndices);

            List<int> flyIndices = new List<int>();
            AddFlyIndices(endIndices, flyIndices, count);
            int endIndex = 0;
            for (int i = 0; i < flyIndices.Count; i++) {
                endIndex = flyIndices[i];
                Entity targetItem = board.GetItemAt(LayerId.Items, endIndex);
                // The color is parsed from the decimal text of param_2 on each pass, so every box
                // gets the same color.
                ColorId new_ratio = EnumUtils.ParseEnum<ColorId>(new_color.ToString());
                targetItem = RemoveItem(endIndex);
                itemFactory.InitTravelQuestionBox(targetItem, GetMoveStartIndex(), new_ratio);
                targetItem.AddComponent(CId.Companion_Skill_Add);
                targetItem.AddComponent<SpawnSet>(CId.SpawnSet).spawnSetName = setName;
                AddMoveAnimation(targetItem, endIndex, GetMoveDelay(i));
            }
        }

        protected override void EnterHandleItemsPhase() {
            phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
