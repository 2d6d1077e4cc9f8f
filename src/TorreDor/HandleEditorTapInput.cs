/*
 * Applies the editor's current brush to a tapped board cell. Execute picks one of three paths from
 * the brush flags: open bottle settings, add a block edge, or paint a type into a layer. Painting
 * then adjusts the other layers of the same cell, or neighbor cells for multi-cell types. Most
 * writes go through SetItemAt, which resets and removes the old entity, writes the layer strings
 * into level data, builds a new entity and puts it on the board, so level data and board stay in
 * step. Taps count only in the Running phase and on visible cells.
 */
using System;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class HandleEditorTapInput : Command
    {
        [Inject] public int index { get; set; }
        [Inject] public ILevelEditor editor { get; set; }
        [Inject] public InitItemSignal initItem { get; set; }
        [Inject] public ResetItemSignal resetItem { get; set; }
        [Inject] public IEntityCache cache { get; set; }
        [Inject] public IBoard board { get; set; }
        [Inject] public IGamePhases phases { get; set; }
        [Inject] public IItemFactory factory { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IGameConfig gameConfig { get; set; }
        [Inject] public AddBlockEdgeEditorSignal addBlockEdgeEditor { get; set; }
        [Inject] public ElementBottleSettingsSignal elementBottleSettingsSignal { get; set; }
        

        public override void Execute()
        {
            // Nothing happens outside the Running phase or on an invisible cell. gridX and gridY
            // are looked up once because later branches read level data by grid coordinates.
            if (phases.currentType == PhaseType.Running && !board.IsInvisible(index))
            {
                BrushData brush = editor.currentBrush;
                LayerId layerId = brush.layerId;
                string typeId = brush.typeId;
                int gridX = board.GetGridX(index);
                int gridY = board.GetGridY(index);
                
                // Bottle editing never paints; a tap on a cell without an element bottle item does
                // nothing.
                if (brush.elementBottleEdit)
                { 
                    // If we are choosing a bottle to edit color and options.
                    if (board.GetItemAt(LayerId.Items, index).HasComponent(CId.ElementBottle))
                    {   // Check if brush is pointing at an already existing element bottle.
                        elementBottleSettingsSignal.Dispatch(index); // Dispatch signal to open UI to change bottle settings.
                    }
                }
                else if (brush.editForBlockEdge)
                {
                    // The block-edge signal gets the brush index as a string, not the type id.
                    addBlockEdgeEditor.Dispatch(index, editor.brushIndex.ToString());
                }
                else
                {
                    // The brushed type is written first. The branches below then adjust other
                    // layers of this cell, and later brushes on those layers may overwrite these
                    // adjustments.
                    SetItemAt(layerId, typeId, index, brush.hitpoints, brush.color, brush.options);

                    // Auto-add/remove background fields when types are changed (overwriteable with other brush layers afterwards)
                    if (layerId == LayerId.Fields)
                    {
                        // A field of type "C" clears the item on the same cell.
                        if (typeId == "C")
                        {
                            SetItemAt(LayerId.Items, "-", index);
                        }
                        else if (typeId == "O")
                        {
                            // The item type is read back from level data; if it is "+" or "-", a
                            // "*" item with hitpoints '1' and color '?' is placed. Example:
                            // painting field "O" over item "-" leaves field "O" and item "*".
                            string itemTypeId = level.GetFromLayer("items", "types", gridX, gridY);
                            if (itemTypeId == "+" || itemTypeId == "-")
                            {
                                SetItemAt(LayerId.Items, "*", index, '1', '?');
                            }
                        }
                        else if (typeId == "A")
                        {
                            // Field "A" always places item "o" on the cell.
                            SetItemAt(LayerId.Items, "o", index);
                        }
                    }
                    else if (layerId == LayerId.Items)
                    {
                        // Painting one of the listed item types onto field "-", "C" or "A" swaps
                        // the field to "O"; other fields are left as they are. Example: item "d"
                        // on field "C" gives field "O".
                        string backgroundFieldTypeId = level.GetFromLayer("fields", "types", gridX, gridY);
                        if (Array.IndexOf(new[] { "*", "=", "V",    "b", "s", "r",  "B", "S", "R", "Z", "Y", "X", "W", "!", "|", ":", "d", "c", "M", "t", "p", "q", "H", "J" }, typeId) >= 0)
                        {
                            if (backgroundFieldTypeId == "-" || backgroundFieldTypeId == "C" || backgroundFieldTypeId == "A")
                            {
                                SetItemAt(LayerId.Fields, "O", index);
                            }
                        }

                        if (typeId == "J")
                        {
                            // "J" items get hitpoints "A" and options "5" written into level data
                            // through the global ModelInstance level service, after SetItemAt has
                            // built the entity from the brush values. UpdateItemObjectiveSettings
                            // adds nothing for hitpoint 'A' when it sums digits.
                            ModelInstance.Instance.levelListService.level.SetToLayer("items", "hitpoints", gridX, gridY, "A");
                            ModelInstance.Instance.levelListService.level.SetToLayer("items", "options", gridX, gridY, "5");
                        }
                        
                        // Types "+", "-" and "G" clear the field under them. They also clear the
                        // cover, unless its ItemType is a portal entrance or exit; a cover with no
                        // entity or no ItemType counts as None and is cleared.
                        if (typeId == "+" || typeId == "-" || typeId == "G")
                        {
                            //Remove background under storage and generators
                            SetItemAt(LayerId.Fields, "-", index);

                            //Delete covers under storage and generator. Do not delete cover if it is a portal.
                            Entity coverEntity = board.GetItemAt(LayerId.Covers, index);
                            ItemTypeId currentCoverTypeId = coverEntity != null && coverEntity.HasComponent(CId.ItemType) ? coverEntity.GetComponent<ItemType>(CId.ItemType).id : ItemTypeId.None;
                            if (currentCoverTypeId != ItemTypeId.PortalEntrance && currentCoverTypeId != ItemTypeId.PortalExit)
                            {
                                SetItemAt(LayerId.Covers, "-", index);
                            }
                        }
                        
                        if (typeId == "$")
                        {
                            // With no boss chosen, the first boss in the config becomes the
                            // level's boss, so GetBoss below has a name.
                            if (String.IsNullOrEmpty(level.bossName))
                            {
                                level.bossName = gameConfig.bosses[0].name;
                            }
                            // Each of the boss's part offsets other than NONE marks the neighbor
                            // cell in that direction with item "%".
                            foreach (int offset in gameConfig.GetBoss(level.bossName).partOffsets)
                            {
                                if (offset != BoardNeighbors.NONE)
                                {
                                    int partIndex = board.GetNeighborIndex(index, offset);
                                    SetItemAt(LayerId.Items, "%", partIndex);
                                }
                            }
                        }
                        
                        if (typeId == "￥")
                        {
                            // The NONE entry is skipped, so only the south-west, south and
                            // south-east neighbors get item "E".
                            foreach (int offset in new [] {BoardNeighbors.NONE, BoardNeighbors.SOUTH_WEST, BoardNeighbors.SOUTH, BoardNeighbors.SOUTH_EAST})
                            if (offset != BoardNeighbors.NONE)
                            {
                                int partIndex = board.GetNeighborIndex(index, offset);
                                SetItemAt(LayerId.Items, "E", partIndex);
                            }
                            return;
                        }
                    }
                    else if (layerId == LayerId.Covers)
                    {
                        // Cover types "p", "P" and "V" clear the field and the item below. A
                        // Meerkat item is kept; a missing item entity counts as None and is
                        // cleared.
                        if (typeId == "p" || typeId == "P" || typeId == "V")
                        {
                            SetItemAt(LayerId.Fields, "-", index);

                            Entity itemEntity = board.GetItemAt(LayerId.Items, index);
                            ItemTypeId currentItemTypeId = itemEntity != null && itemEntity.HasComponent(CId.ItemType) ? itemEntity.GetComponent<ItemType>(CId.ItemType).id : ItemTypeId.None;
                            if (currentItemTypeId != ItemTypeId.Meerkat)
                            {
                                SetItemAt(LayerId.Items, "-", index);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defaults are hitpoints '0', color ' ' and options '-', and most adjustment calls rely on
        /// them. The old entity is reset and removed before the new one is created, so the cell is
        /// empty in this layer until the board write at the end.
        /// </summary>
        private void SetItemAt(LayerId layerId, string typeId, int i, char hitpoints = '0', char colorChar = ' ', char optionsChar = '-')
        {
            Entity oldItem = board.GetItemAt(layerId, i);
            resetItem.Dispatch(oldItem);
            board.RemoveItem(layerId, i);

            Entity entity = cache.CreateEntity();

            int gridX = board.GetGridX(i);
            int gridY = board.GetGridY(i);
            string hitPointString = hitpoints.ToString();
            string colorString = colorChar.ToString();
            string optionsString = optionsChar.ToString();

            // Each layer writes its own set of matrices. Fields skip colors only for "-", items
            // always write all four, and covers never write colors. With the default ' ' color, a
            // field still gets " " as its color.
            switch (layerId)
            {
                case LayerId.Fields:
                    level.SetToLayer("fields", "hitpoints", gridX, gridY, hitPointString);
                    level.SetToLayer("fields", "types", gridX, gridY, typeId);
                    level.SetToLayer("fields", "options", gridX, gridY, optionsString);
                    if (!String.IsNullOrEmpty(colorString) && colorString != "-")
                    {
                        level.SetToLayer("fields", "colors", gridX, gridY, colorString);
                    }
                    factory.InitField(entity, typeId, i, true);
                    break;
                case LayerId.Items:
                    level.SetToLayer("items", "hitpoints", gridX, gridY, hitPointString);
                    level.SetToLayer("items", "types", gridX, gridY, typeId);
                    level.SetToLayer("items", "colors", gridX, gridY, colorString);
                    level.SetToLayer("items", "options", gridX, gridY, optionsString);
                    // Items are built through the init signal, flagged to initialize from level
                    // data, which is why the layer strings above are written first; fields and
                    // covers use the factory directly.
                    initItem.Dispatch(entity, typeId, i, new InitItemOptionsVO()
                    {
                        initFromLevelData = true
                    });
                    break;
                case LayerId.Covers:
                    level.SetToLayer("covers", "hitpoints", gridX, gridY, hitPointString);
                    level.SetToLayer("covers", "types", gridX, gridY, typeId);
                    level.SetToLayer("covers", "options", gridX, gridY, optionsString);
                    factory.InitCover(entity, typeId, i, true);
                    break;
            }

            // The new entity goes on the board last, after level data has been written and the
            // entity has been initialized.
            board.SetItemAt(layerId, entity, i, false);
        }
    }
}
