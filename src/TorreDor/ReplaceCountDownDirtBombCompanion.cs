/*
 * Turns the activated cell and a random set of ordinary gems into countdown bombs built from
 * param_3's type and param_2's countdown. Each bomb flies in from the fixed start cell, and the
 * items phase goes to boost animation rendering.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceCountDownDirtBombCompanion : SkillPlaceSpecialCompanion
    {
        protected override void AddSpecial(int index)
        {
            this.InitSpecial(null, index);
            this.skillType = CompanionTypeId.S_ReplaceCountDonwStoneBomb;
        }

        protected override void InitSpecial(Entity item, int index)
        {
            var skill = this.skillDic.getSkillByID(this.companion.skillID);
            int bombCount = skill.param_1;
            string bombType = skill.param_3;
            int countDown = skill.param_2;
            IEnumerable<Entity> itemsWithComponent = this.board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            var normalGems = new List<int>();
            this.GetNormalGems(itemsWithComponent, normalGems);
            var normalList = new List<int>();
            // Adding the activated index first makes param_1 the total bomb count, that cell
            // included. With param_1 of 0 or 1, only the activated cell is converted, because
            // AddFlyIndices adds nothing once the list is full.
            normalList.Add(index);
            this.AddFlyIndices(normalGems, normalList, bombCount);
            int gemIndex = 0;
            for (int i = 0; i < normalList.Count; i++)
            {
                gemIndex = normalList[i];
                Entity gem = null;
                gem = this.RemoveItem(gemIndex);
                this.itemFactory.InitCountDownBomb(gem, this.GetMoveStartIndex(), bombType, countDown);
                gem.AddComponent(CId.Companion_Skill_Add);
                this.AddMoveAnimation(gem, gemIndex, this.GetMoveDelay(i));
            }
        }

        protected override void EnterHandleItemsPhase()
        {
            this.phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
