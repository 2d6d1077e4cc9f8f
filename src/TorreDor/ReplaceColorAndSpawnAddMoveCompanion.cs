/*
 * Recolors every gem that shares the chosen item's color and also queues an extra-moves item.
 * AddSpecial takes the items-layer entity at the chosen index and hands it to InitSpecial.
 * InitSpecial reads the new color from the skill's first parameter and the moves to add from its
 * second.
 */
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceColorAndSpawnAddMoveCompanion : SkillPlaceSpecialCompanion
    {
        [Inject]
        public IEntityCache entityCache { get; set; }

        protected override void AddSpecial(int index)
        {
            skillType = CompanionTypeId.S_ReplaceColorSpawnAddMove;
            Entity item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
        }

        protected override void InitSpecial(Entity item, int index)
        {
            var skill = skillDic.getSkillByID(companion.skillID);
            int param1 = skill.param_1;
            int deltaCount = skill.param_2;
            // The target color is parsed from the decimal text of param_1, so that text must match
            // a ColorId value. The color is also stored on the companion.
            ColorId toColor = EnumUtils.ParseEnum<ColorId>(param1.ToString());
            companion.currentColor = toColor;
            
            // The source color comes from the given item, which must carry ItemColor. Every
            // colored item on the items layer with that color, the chosen item included, is
            // gathered by its board position.
            ColorId fromColor = item.GetComponent<ItemColor>(CId.ItemColor).id;
            IEnumerable<Entity> itemsCanChangeColor = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
            List<int> onColotItemIndices = new List<int>();
            foreach(Entity itemCC in itemsCanChangeColor)
            {
                if(itemCC.GetComponent<ItemColor>(CId.ItemColor).id == fromColor)
                {
                    var bp = itemCC.GetComponent<BoardPosition>(CId.BoardPosition);
                    onColotItemIndices.Add(bp.index);
                }
            }

            Entity entity = null;
            int targetIndex =0 ;
            for(int i=0;i< onColotItemIndices.Count; i++)
            {
                targetIndex = onColotItemIndices[i];
                entity = board.GetItemAt(LayerId.Items, targetIndex);
                // Items that stop destroying, or that are keys, are left unchanged. Every other
                // match is removed and rebuilt as a plain gem of the new color. All of them share
                // the same delay, so they land together.
                if(!itemHelper.IsStopDestroying(targetIndex) && entity.HasComponent(CId.ItemColor) && !entity.HasComponent(CId.Key))
                {
                    entity = RemoveItem(targetIndex);
                    itemFactory.InitNormalGem(entity, GetMoveStartIndex(), toColor);
                    entity.AddComponent(CId.Companion_Skill_Add);
                    AddMoveAnimation(entity, targetIndex, GetMoveDelay(0));
                }
            }
            
            // As in the other add-moves skills, a fresh entity is started at index 0 of the items
            // layer and then set to begin at the move start with deltaCount moves. It is tagged as
            // a companion addition and waits for the turn's end, with replace index 101.
            Entity mover = entityCache.CreateEntity();
            itemFactory.InitEmptyItem(mover, 0, LayerId.Items);
            itemFactory.InitAddMoves(mover, GetMoveStartIndex(), deltaCount, false);
            mover.AddComponent(CId.Companion_Skill_Add);
            var replaceComp = mover.AddComponent<WaitForEndTurnToReplace>(CId.WaitForEndTurnToReplace);
            replaceComp.replaceIndex = 101;
        }
    }
}
