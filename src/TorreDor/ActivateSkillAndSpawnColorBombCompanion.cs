/*
 * Runs a companion skill that rebuilds the activated cell's item according to a skill code and
 * also spawns an extra colored special. InitSpecial reads param_3 to choose how the activated item
 * is rebuilt, or whether a color sweep runs instead. It reads param_2 to choose which colored
 * special the new entity becomes. The sweep, ActivateColorCollect, hits every item sharing the
 * activated item's color, shows a bolt effect over those cells and then hits their neighbors, all
 * using the same list of indices.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillAndSpawnColorBombCompanion : SkillPlaceSpecialCompanion
    {
        /// <summary>
        /// Values of skill param_2 that select the spawned special; each value maps to one factory
        /// method with a fixed color and sprite in InitSpecial.
        /// </summary>
        const int whiteBullet = 1;
        const int greenBomb = 2;
        const int yellowTri = 3;
        const int brownStar = 4;
        const int blueRain = 5;
        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public HitNeighborsSignal hitNeighbors { get; set; }

        [Inject]
        public ShowLightningBoltEffectSignal showLightningBoltEffectSignal { get; set; }

        /// <summary>
        /// Scans every board cell from 0 to count - 1 and dispatches hitAllLayers for each
        /// Items-layer entity whose color equals the activated item's color, collecting those
        /// indices. The activated cell matches its own color, so it is in the list. The bolt effect
        /// and then hitNeighbors both receive the same list. Example: if cells 4, 9 and 17 share
        /// the activated color, each of them is hit, and hitNeighbors gets [4, 9, 17].
        /// </summary>
        private void ActivateColorCollect(int activatedIndex)
        {
            if (HasColor(activatedIndex))
            {
                // InitSpecial calls this after assigning its own skill type, so for the sweep code
                // the final type is ColorCollect.
                this.skillType = CompanionTypeId.ColorCollect;
                Entity initItem = this.board.GetItemAt(LayerId.Items, activatedIndex);
                ColorId activatedColor = initItem.GetComponent<ItemColor>(CId.ItemColor).id;
                List<int> hitIndices = new List<int>();
                int count = this.board.count;
                for (int index = 0; index < count; ++index)
                {
                    Entity itemAt = this.board.GetItemAt(LayerId.Items, index);
                    if (itemAt.HasComponent(CId.ItemColor))
                    {
                        ItemColor itemColor = itemAt.GetComponent<ItemColor>(CId.ItemColor);
                        if (activatedColor == itemColor.id)
                        {
                            this.hitAllLayers.Dispatch(index, false);
                            hitIndices.Add(index);
                        }
                    }
                }
                //设置闪电链
                this.showLightningBoltEffectSignal.Dispatch(ItemEventId.ElectricBolt, initItem, hitIndices, activatedColor);

                this.hitNeighbors.Dispatch(hitIndices, false);
            }
        }


        protected override void InitSpecial(Entity item, int index)
        {
            var skillConf = skillDic.getSkillByID(companion.skillID);
            int startIndex = skillConf.param_1;   // 空跑的列数
            int bomb_type = skillConf.param_2;    // 染色炸弹类型
            string bomb_str = skillConf.param_3;  // 随机子弹类型


            this.skillType = CompanionTypeId.S_ActivateSkillAndSpawnColorBomb;



            // The param_3 code chooses how the activated item is rebuilt through the factory. For
            // "r", the item is left as it is and the color sweep runs instead. Any other code only
            // logs a warning.
            switch( bomb_str )
            {
                case "s":
                    this.itemFactory.InitBullet(item, index);
                break;

                case "b":
                    this.itemFactory.InitSkillBomb(item, index);
                break;


                case "Z":
                    this.itemFactory.InitBulletBomb(item, index);
                break;

                case "S":
                    this.itemFactory.InitBulletStar(item, index);
                break;
                case "r":
                    ActivateColorCollect(index);
                break;
                default:
                    UnityEngine.Debug.LogWarning("UnSupported explosion type: " + bomb_str);
                break;
            }

            // Added whichever branch ran, including the warning case.
            item.AddComponent<Activated>(CId.Activated);

            // The spawned special is a new entity, first set up as an empty item at cell 0 and
            // then rebuilt at the start cell from GetMoveStartIndex. A param_2 outside 1 to 5
            // leaves it as that empty item.
            Entity color_item = this.entityCache.CreateEntity();
            this.itemFactory.InitEmptyItem(color_item, 0, LayerId.Items);
            switch (bomb_type)
            {
                case whiteBullet:
                    this.itemFactory.InitColorBulletWithSprite(color_item, GetMoveStartIndex(), ColorId.Color4, "bullet_color_blue_new");
                    break;
                case greenBomb:
                    this.itemFactory.InitColorBombWithSprite(color_item, GetMoveStartIndex(), ColorId.Color5, "bomb_color_green_new");
                    break;
                case yellowTri:
                    this.itemFactory.InitColorTribulletWithSprite(color_item, GetMoveStartIndex(), ColorId.Color2, "tribullet_color_yellow_new");
                    break;
                case brownStar:
                    this.itemFactory.InitColorStarWithSprite(color_item, GetMoveStartIndex(), ColorId.Color3, "star_color_red_new");
                    break;
                case blueRain:
                    this.itemFactory.InitColorRainbowWithSprite(color_item, GetMoveStartIndex(), ColorId.Color0,"rainbow_color_lightblue_new");
                    break;
            }
            // Tags the spawned entity as companion-added and attaches WaitForEndTurnToReplace with
            // replaceIndex fixed at 101.
            color_item.AddComponent(CId.Companion_Skill_Add);
            WaitForEndTurnToReplace replace = color_item.AddComponent<WaitForEndTurnToReplace>(CId.WaitForEndTurnToReplace);
            replace.replaceIndex = 101;
        }

        /// <summary>
        /// Appends to allValidIndices, without clearing it, the index of each positioned, Eatable
        /// and colored item that is neither stop-destroying nor no-change-color and whose cell
        /// holds a cover entity with ItemType id None. A cell with no cover entity is skipped.
        /// </summary>
        protected void GetNormalGems(IEnumerable<Entity> normalEneites, List<int> allValidIndices)
        {
            foreach (var item in normalEneites)
            {
                BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
                if (boardPosition != null && item.HasComponent(CId.Eatable) && item.HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(boardPosition.index) && !itemHelper.IsNoChangeColor(boardPosition.index))
                {
                    ItemType itemTypeCover = null;
                    Entity cover = board.GetItemAt(LayerId.Covers, boardPosition.index);
                    if (cover != null)
                    {
                        itemTypeCover = cover.GetComponent<ItemType>(CId.ItemType);
                    }
                    if (itemTypeCover != null && itemTypeCover.id == ItemTypeId.None)
                    {
                        allValidIndices.Add(boardPosition.index);
                    }
                }
            }
        }
    }
}
