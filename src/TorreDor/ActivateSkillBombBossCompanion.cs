/*
 * Chooses up to param_1 colored gem cells as targets for flying items, whose ids come from param_3
 * split on '|', and starts the fly animation; the level's goals drive the choice. On boss levels,
 * gems next to bosses come first, then gems next to treasure boxes, then random gems. On item-type
 * or color goal levels, gems directly north or south of goal cells are offered to AddFlyIndices
 * before the remaining gems. Otherwise every normal gem goes straight to AddFlyIndices. The
 * boost-animation phase is entered instead of the handle-items phase.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillBombBossCompanion : SkillPlaceSpecialCompanion
    {
        protected override void AddSpecial(int index)
        {
            // Passes no entity or index, since InitSpecial here reads only the skill, the level
            // and the board; skillType is assigned afterwards.
            InitSpecial(null, 0);
            skillType = CompanionTypeId.S_BombBoss;
        }

        protected override void InitSpecial(Entity entity, int specialIndex)
        {
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            // Target count. The boss branch stops picking once this many cells are chosen.
            int flyNum = skill.param_1;
            string[] flyItemIds = skill.param_3.Trim().Split('|');

            int i = 0;
            int n = 0;
            if (level.hasBoss)
            {
                IEnumerable<Entity> gems = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
                List<int> gemIndices = new List<int>();
                // gemIndices holds the candidate cells. Each pick is removed from it, so no cell
                // is chosen twice.
                GetNormalGems(gems, gemIndices);

                List<int> bossNeighbors = new List<int>();
                bool foundEnough = false;

                IEnumerable<Entity> bosses = board.FindItemsWithComponent(LayerId.Items, CId.HittableBoss);
                foreach (var boss in bosses)
                {
                    BoardPosition bossBP = boss.GetComponent<BoardPosition>(CId.BoardPosition);
                    if (bossBP != null)
                    {
                        IList<int> neighbors = board.GetNeighborIndices(bossBP.index);
                        for (i = 0; i < neighbors.Count; ++i)
                        {
                            n = neighbors[i];
                            // A cell next to two bosses is added once, because its first pick
                            // removes it from gemIndices.
                            if (gemIndices.Contains(n) && !bossNeighbors.Contains(n))
                            {
                                bossNeighbors.Add(n);
                                gemIndices.Remove(n);
                                if (bossNeighbors.Count >= flyNum)
                                {
                                    foundEnough = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Also leaves the boss loop once the count is reached, so later bosses are not
                    // scanned.
                    if (foundEnough)
                    {
                        break;
                    }
                }

                // Treasure box neighbors fill the remainder only when bosses leave the count
                // short. They share the same list and count.
                if (!foundEnough)
                {
                    IEnumerable<Entity> tresureBoxs = board.FindItemsWithComponent(LayerId.Items, CId.HittableTreasureBox);
                    foreach (var box in tresureBoxs)
                    {
                        BoardPosition bp = box.GetComponent<BoardPosition>(CId.BoardPosition);
                        if (bp != null)
                        {
                            IList<int> neighbors = board.GetNeighborIndices(bp.index);
                            for (i = 0; i < neighbors.Count; ++i)
                            {
                                n = neighbors[i];
                                if (gemIndices.Contains(n) && !bossNeighbors.Contains(n))
                                {
                                    bossNeighbors.Add(n);
                                    gemIndices.Remove(n);
                                    if (bossNeighbors.Count >= flyNum)
                                    {
                                        foundEnough = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (foundEnough)
                        {
                            break;
                        }
                    }
                }

                // Fills the rest with random gems. For example, with flyNum 5 and 3 picked, two
                // random remaining gems are added, or fewer if gemIndices runs out.
                if (!foundEnough && bossNeighbors.Count < flyNum)
                {
                    while (gemIndices.Count > 0)
                    {
                        int rand = Random.Range(0, gemIndices.Count);
                        n = gemIndices[rand];
                        bossNeighbors.Add(n);
                        gemIndices.Remove(n);
                        if (bossNeighbors.Count >= flyNum)
                        {
                            break;
                        }
                    }
                }

                // The list can hold fewer than flyNum cells when the board has too few gems.
                AddFlyAnimation(bossNeighbors, flyItemIds);
            }
            else if (level.typeWinningConditions.Count > 0)
            {
                IEnumerable<Entity> gems = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
                List<int> gemIndices = new List<int>();
                GetNormalGems(gems, gemIndices);

                // The goal item types are the keys of typeWinningConditions.
                var usefulItemTypes = new List<ItemTypeId>(level.typeWinningConditions.Keys);

                var typeIndices = new List<int>();
                var finalIndices = new List<int>();

                board.FindIndicesByTypes(usefulItemTypes, typeIndices);


                int index;
                for (int j = 0; j < typeIndices.Count; j++)
                {
                    index = typeIndices[j];

                    // Only the north and south neighbors of each goal cell count. They must be
                    // colored and still in gemIndices, and duplicates are skipped.
                    var above = board.GetNeighbor(LayerId.Items, index, BoardNeighbors.NORTH);
                    if (above.GetComponent<ItemColor>(CId.ItemColor) != null)
                    {
                        var aboveIndex = board.GetNeighborIndex(index, BoardNeighbors.NORTH);
                        if (gemIndices.Contains(aboveIndex) && !finalIndices.Contains(aboveIndex))
                        {
                            finalIndices.Add(aboveIndex);
                        }
                    }

                    var below = board.GetNeighbor(LayerId.Items, index, BoardNeighbors.SOUTH);
                    if (below.GetComponent<ItemColor>(CId.ItemColor) != null)
                    {
                        var belowIndex = board.GetNeighborIndex(index, BoardNeighbors.SOUTH);
                        if (gemIndices.Contains(belowIndex) && !finalIndices.Contains(belowIndex))
                        {
                            finalIndices.Add(belowIndex);
                        }
                    }

                }

                //掉宝物箱的盖子的道具
                CollectTreasureDropingItem(finalIndices);

                // finalIndices, which now also holds the blockers below treasure boxes, is offered
                // first, so those cells take precedence over other gems.
                List<int> flyTargets = new List<int>();
                AddFlyIndices(finalIndices, flyTargets, flyNum);

                // Takes the preferred cells out of gemIndices so the second AddFlyIndices call
                // does not offer them again.
                for (int j = 0; j < finalIndices.Count; j++)
                {
                    gemIndices.Remove(finalIndices[j]);
                }

                AddFlyIndices(gemIndices, flyTargets, flyNum);

                AddFlyAnimation(flyTargets, flyItemIds);
            }
            else if (level.colorWinningConditions.Count > 0)
            {
                IEnumerable<Entity> gems = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
                List<int> gemIndices = new List<int>();
                GetNormalGems(gems, gemIndices);

                var usefulItemColors = new List<ColorId>();
                // Collects the union of all goal colors, without duplicates.
                for(int j=0; j<level.colorWinningConditions.Count; ++j){
                    var colors = level.colorWinningConditions[j].colors;
                    foreach(var color in colors){
                        if(!usefulItemColors.Contains(color)){
                            usefulItemColors.Add(color);
                        }
                    }
                }

                var colorIndices = new List<int>();
                var finalIndices = new List<int>();

                board.FindIndicesByColors(usefulItemColors, colorIndices);

                int index;
                // Same north and south rule as the item-type branch, keyed by goal colors. No
                // treasure box blockers are added here.
                for (int j = 0; j < colorIndices.Count; j++)
                {
                    index = colorIndices[j];

                    var above = board.GetNeighbor(LayerId.Items, index, BoardNeighbors.NORTH);
                    if (above.GetComponent<ItemColor>(CId.ItemColor) != null)
                    {
                        var aboveIndex = board.GetNeighborIndex(index, BoardNeighbors.NORTH);
                        if (gemIndices.Contains(aboveIndex) && !finalIndices.Contains(aboveIndex))
                        {
                            finalIndices.Add(aboveIndex);
                        }
                    }

                    var below = board.GetNeighbor(LayerId.Items, index, BoardNeighbors.SOUTH);
                    if (below.GetComponent<ItemColor>(CId.ItemColor) != null)
                    {
                        var belowIndex = board.GetNeighborIndex(index, BoardNeighbors.SOUTH);
                        if (gemIndices.Contains(belowIndex) && !finalIndices.Contains(belowIndex))
                        {
                            finalIndices.Add(belowIndex);
                        }
                    }
                }

                List<int> flyTargets = new List<int>();
                AddFlyIndices(finalIndices, flyTargets, flyNum);

                for (int j = 0; j < finalIndices.Count; j++)
                {
                    gemIndices.Remove(finalIndices[j]);
                }

                AddFlyIndices(gemIndices, flyTargets, flyNum);

                AddFlyAnimation(flyTargets, flyItemIds);
            }
            else
            {
                // With no boss or goal guidance, targets come from all normal gems.
                IEnumerable<Entity> gems = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
                List<int> gemIndices = new List<int>();
                GetNormalGems(gems, gemIndices);

                List<int> flyTargets = new List<int>();

                AddFlyIndices(gemIndices, flyTargets, flyNum);

                AddFlyAnimation(flyTargets, flyItemIds);
            }
        }

        /// <summary>
        /// Appends, for each treasure box, the matching blockers in its column.
        /// </summary>
        private void CollectTreasureDropingItem(List<int> result)
        {
            List<int> treasureBoxIndices = board.FindItemIndicesWithComponent(LayerId.Items, CId.TreasrureBoxID);
            for (int i = 0; i < treasureBoxIndices.Count; ++i)
            {
                CollectIndicesForDroppable(treasureBoxIndices[i], result);
            }
        }

        private void CollectIndicesForDroppable(int droppableIndex, List<int> result)
        {
            var gridX = board.GetGridX(droppableIndex);
            // Scans the same column from the box's row + 1 to height - 1. A box at y 2 on a 9-row
            // board checks y 3 through 8.
            for (int y = board.GetGridY(droppableIndex) + 1; y < board.height; ++y)
            {
                var index = board.GetIndex(gridX, y);
                var item = board.GetItemAt(LayerId.Items, index);
                // A cell is taken when it holds a destructible blocker that is not already listed
                // and does not stop destruction.
                if (itemHelper.IsDestructableBlocker(index) && !result.Contains(index) && !itemHelper.IsStopDestroying(index))
                {
                    result.Add(index);
                }
            }
        }

        /// <summary>
        /// Enters RenderBoostAnimation instead of dispatching enterHandleItems.
        /// </summary>
        protected override void EnterHandleItemsPhase()
        {
            phases.Enter(PhaseType.RenderBoostAnimation);
        }
    }
}
