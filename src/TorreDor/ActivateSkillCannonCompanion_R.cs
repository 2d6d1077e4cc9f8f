/*
 * Turns a random set of ordinary colored gems into cannon gems that fly in from a fixed start
 * cell. Skill param_1 caps how many gems are chosen. Each chosen cell keeps its old color, which
 * is read before RemoveItem strips the entity. AddSpecial skips the base placement at the
 * activated cell, and the items phase goes straight to boost animation rendering.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillCannonCompanion_R : SkillPlaceSpecialCompanion
    {
        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index)
        {
            InitSpecial(null, 0);
            this.skillType = CompanionTypeId.S_ActivateCannon_R;
        }

        protected override void InitSpecial(Entity item, int index)
        {
            int hitCount = this.skillDic.getSkillByID(this.companion.skillID).param_1;
            IEnumerable<Entity> itemsWithComponent = this.board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            var normalGems = new List<int>();
            this.GetNormalGems(itemsWithComponent, normalGems);
            var normalList = new List<int>();
            this.AddFlyIndices(normalGems, normalList, hitCount);

            int gemIndex = 0;
            for (int i = 0; i < normalList.Count; i++)
            {
                gemIndex = normalList[i];
                var gem = this.board.GetItemAt(LayerId.Items, gemIndex);
                // The color has to be read here, because RemoveItem removes all components. A gem
                // without ItemColor gets a random color.
                ItemColor colorId = gem.GetComponent<ItemColor>(CId.ItemColor);
                ColorId color = ColorId.Color0;
                if (colorId != null)
                    color = colorId.id;
                else
                    color = this.colors.GetRandColor();
                gem = this.RemoveItem(gemIndex);
                this.itemFactory.InitCannonGem(gem, this.GetMoveStartIndex(), color, 7);
                gem.AddComponent(CId.Companion_Skill_Add);
                this.AddMoveAnimation(gem, gemIndex, this.GetMoveDelay(i));
                gem.EnsureComponent<Activated>(CId.Activated);
            }
        }

        /// <summary>
        /// Enters RenderBoostAnimation in place of the inherited items phase.
        /// </summary>
        protected override void EnterHandleItemsPhase()
        {
            this.phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
