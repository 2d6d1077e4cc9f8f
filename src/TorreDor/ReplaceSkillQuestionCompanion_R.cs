/*
 * Turns normal gems into question boxes and flies each one in from the move start. Every target
 * comes from AddFlyIndices, which gets param_1 as its count, because AddSpecial passes index 0 and
 * no tapped cell is added. Each box keeps the color of the gem it replaces and gets a SpawnSet
 * named by param_3.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
    public class ReplaceSkillQuestionCompanion_R : SkillPlaceSpecialCompanion {
        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index) {
            InitSpecial(null, 0);
            skillType = CompanionTypeId.S_ReplaceQuestion;
        }

        protected override void InitSpecial(Entity item, int index) {
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int maxCount = skill.param_1;
            string setName = skill.param_3;

            var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            List<int> endIndices = new List<int>();
            GetNormalGems(items, endIndices);

            List<int> flyIndices = new List<int>();
            AddFlyIndices(endIndices, flyIndices, maxCount);
            int endIndex = 0;
            for (int i = 0; i < flyIndices.Count; i++) {
                endIndex = flyIndices[i];
                Entity targetItem = board.GetItemAt(LayerId.Items, endIndex);
                // The color has to be read before RemoveItem, because the same entity is
                // re-initialised as the box just below.
                ItemColor targetItemColor = targetItem.GetComponent<ItemColor>(CId.ItemColor);
                ColorId color = ColorId.Color0;
                if (targetItemColor != null) {
                    color = targetItemColor.id;
                }
                else {
                    // When the target has no ItemColor, the box gets a random color from the
                    // injected colors instead.
                    color = colors.GetRandColor();
                    //get random color
                }

                targetItem = RemoveItem(endIndex);
                itemFactory.InitQuestionBox(targetItem, GetMoveStartIndex(), color);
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
