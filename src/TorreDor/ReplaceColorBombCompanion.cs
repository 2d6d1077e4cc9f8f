/*
 * Replaces a random set of ordinary colored gems with colored specials that fly in from a fixed
 * start cell. param_1 caps how many gems are taken. param_3 is matched against five string codes,
 * each choosing a factory method and a fixed color. Chosen gems are stripped by RemoveItem,
 * rebuilt, tagged as companion-added and animated back with delays that grow by 0.3 per gem.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceColorBombCompanion : SkillPlaceSpecialCompanion
    {
        /// <summary>
        /// Compared with skill param_3 by exact, case-sensitive string equality.
        /// </summary>
        public const string TYPE_BOMB = "p";

        public const string TYPE_BULLET = "h";

        public const string TYPE_STAR = "t";

        public const string TYPE_TRIBULLET = "y";

        public const string TYPE_RAINBOW = "l";

        [Inject]
        public IColors colors { get; set; }

        protected override void AddSpecial(int index)
        {
            InitSpecial(null, 0);
            this.skillType = CompanionTypeId.S_ReplaceChar;
        }

        protected override void InitSpecial(Entity item, int index)
        {
            ISkill skill = this.skillDic.getSkillByID( this.companion.skillID );

            int hitCount = skill.param_1;
            string specialType = skill.param_3;

            IEnumerable<Entity> itemsWithComponent = this.board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            var normalGems = new List<int>();
            this.GetNormalGems(itemsWithComponent, normalGems);
            var normalList = new List<int>();
            this.AddFlyIndices(normalGems, normalList, hitCount);

            int gemIndex = 0;
            for (int i = 0; i < normalList.Count; i++)
            {
                gemIndex = normalList[i];
                Entity gem = null;
                gem = this.RemoveItem(gemIndex);
                // If param_3 matches none of the codes, no factory call runs, but the stripped
                // entity still gets the tag and the move.
                if (specialType == TYPE_BOMB)
                {
                    this.itemFactory.InitColorBomb(gem, this.GetMoveStartIndex(), ColorId.Color5);
                }
                else if(specialType == TYPE_BULLET)
                {
                    this.itemFactory.InitColorBullet(gem, this.GetMoveStartIndex(), ColorId.Color4);
                }
                else if (specialType == TYPE_RAINBOW)
                {
                    this.itemFactory.InitColorRainbow(gem, this.GetMoveStartIndex(), ColorId.Color0);
                }
                else if (specialType == TYPE_STAR)
                {
                    this.itemFactory.InitColorStar(gem, this.GetMoveStartIndex(),ColorId.Color3);
                }
                else if (specialType == TYPE_TRIBULLET)
                {
                    this.itemFactory.InitColorTribullet(gem, this.GetMoveStartIndex(), ColorId.Color2);
                }
                gem.AddComponent(CId.Companion_Skill_Add);
                this.AddMoveAnimation(gem, gemIndex, this.GetMoveDelay(i));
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
