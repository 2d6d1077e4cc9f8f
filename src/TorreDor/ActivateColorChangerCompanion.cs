/*
 * Recolors the tapped item, and every other board item of its original color, to the companion's
 * current color. Each recolored item is flagged for a view color update, and scoring items in its
 * cell are marked for a skill bonus. Nothing happens if the tapped cell has no colored item or
 * already has the companion color. Otherwise the new-color signal is dispatched, the shared
 * activation bookkeeping runs and the handle-items phase starts.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Entitas;
using Alsanor.Utils;
using TorreDor;

namespace TorreDor
{
    public class ActivateColorChangerCompanion : ActivateCompanion
    {
        [Inject]
        public IColors colors { get; set; }
        [Inject]
        public SetNewCompanionColorSignal setNewCompanionColor { get; set; }
        [Inject]
        public IItemHelper itemHelper {  get;  set; }
		
        public override void Execute()
        {
            skillType = CompanionTypeId.ColorChanger;

            var item = board.GetItemAt(LayerId.Items, activatedIndex);
            if (item != null && item.HasComponent(CId.ItemColor))
            {
                var itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
                // Saved before any change, so the scan compares against the tapped color even
                // after the tapped cell itself is recolored during the loop.
                var originColor = itemColor.id;
                if (itemColor.id != companion.currentColor)
                {
                    for(int j=0; j< board.allIndices.Count; ++j){
                        // Cells that stop destruction or refuse color changes keep their color.
                        if(itemHelper.IsStopDestroying(j)||itemHelper.IsNoChangeColor(j))
                            continue;
                        
                        var colorItem = board.GetItemAt(LayerId.Items, j);
                        var color = colorItem.GetComponent<ItemColor>(CId.ItemColor);
                        if(color!=null && color.id == originColor)
                        {
                            color.id = companion.currentColor;
                            colorItem.EnsureComponent(CId.UpdateViewColor);
                            AddScoreSkillAdd(colorItem);
                        }
                    }

                    // Set again after the scan. If the scan already reached the tapped cell, this
                    // writes the same value.
                    itemColor.id = companion.currentColor;

                    item.EnsureComponent(CId.UpdateViewColor);
                    AddScoreSkillAdd(item);

                    setNewCompanionColor.Dispatch();
                    ActivatedCompanion();
                    EnterHandleItemsPhase();
                }
            }
            
        }

        /// <summary>
        /// Marks every item in the target's cell stack that has layer scoring or a scoring value,
        /// not only the recolored item.
        /// </summary>
        private void AddScoreSkillAdd(Entity targetItem)
        {
            var targetPos = targetItem.GetComponent<BoardPosition>(CId.BoardPosition);
            if (targetPos != null)
            {
                // The cast to List requires GetItemsAt to return a List for this loop to run.
                List<Entity> items = board.GetItemsAt(targetPos.index) as List<Entity>;
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    if (item.HasComponent(CId.LayerScoring) || item.HasComponent(CId.ScoringValue))
                    {
                        item.EnsureComponent(CId.Companion_Skill_Add);
                    }
                }
            }
        }
    }
}
