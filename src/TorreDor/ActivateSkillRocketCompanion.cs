/*
 * Fires a volley of rockets from the companion at board cells chosen to advance the level's
 * objectives. Execute checks the tapped cell and creates the companion's projectile entity.
 * ProcessBoost then fills a high-priority and a low-priority index list from color objectives,
 * type objectives and treasure-box columns, and filters both. HitItems tops up and trims the
 * volley to the skill's param_1 when the board allows, hits each cell with a staggered rocket, and
 * damages the boss with the final list. Both lists are instance state shared by all collection
 * methods.
 */
namespace TorreDor
{
    using Entitas;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ActivateSkillRocketCompanion : ActivateCompanion
    {
        [Inject] public IItemFactory itemFactory { get; set; }
        [Inject] public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
        [Inject] public IGamePhases gamePhases { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IItemHelper itemHelper { get; set; }
        [Inject] public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject] public ISkillDic skillDic { get; set; }
        [Inject] public HitBossSignal hitBoss { get; set; }
        [Inject] public IEntityCache cache { get; set; }

        /// <summary>
        /// Cells that serve objectives directly; they are shuffled and placed first, so trimming in
        /// HitItems keeps them.
        /// </summary>
        private List<int> _hitableIndices = new List<int>();
        /// <summary>
        /// Fallback cells, appended to the high-priority list only when it holds fewer targets than
        /// the skill allows.
        /// </summary>
        private List<int> _lowPriorityHitableIndices = new List<int>();

        public override void Execute()
        {
            // When the tapped cell is rejected by CanPlaceSpecial, nothing happens, including no
            // phase change.
            if (CanPlaceSpecial(activatedIndex))
            {
                skillType = CompanionTypeId.S_ActivateRocket;

                // The projectile entity must exist before ProcessBoost runs, because PlayAnimation
                // attaches every rocket's Appear event to companion.item.
                companion.item = cache.CreateEntity();
                itemFactory.InitBoostItem(companion.item);
                ActivatedCompanion();
                ProcessBoost();
                // The rocket animations are rendered in the boost animation phase rather than the
                // normal item handling phase.
                gamePhases.Enter(PhaseType.RenderBoostAnimation);
            }
        }


        /// <summary>
        /// 获取摧屏火箭
        /// </summary>
        protected void ProcessBoost()
        {
            // Both lists are instance fields, so they are emptied here to drop indices left from
            // an earlier run.
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();
            IDictionary<ColorId, int> objectiveColors = objectives.colors;
            IDictionary<ItemTypeId, int> types = objectives.types;

            if (objectiveColors.Count > 0)
            {
                CollectIndicesForColorObjectives(objectiveColors);
            }


            //收集类型目标
            if (types.Count > 0)
            {
                CollectIndicesForTypesObjectives(types);
            }
            CollectTreasureDropingItem();

            // Filtering runs after every collector, so it also removes indices added by the key
            // rule and the droppable-column scans.
            RemoveStopDestroyingIndex();

            // The skill's param_1 is the rocket count; for example param_1 of 5 means at most 5
            // cells are hit.
            int hitSum = skillDic.getSkillByID(companion.skillID).param_1;
            HitItems(hitSum);
            audioService.Play(AudioId.BoostKittyRockets, true);
        }

        private void RemoveStopDestroyingIndex()
        {
            // Fresh lists are built and swapped in rather than removing entries in place. A cell
            // is kept only if stop-destroying is not active there and its Items-layer item has no
            // Wheel component.
            List<int> hitableIndices = new List<int>();
            List<int> lowindices = new List<int>();
            int index = 0;
            for (int i = 0; _hitableIndices != null && i < _hitableIndices.Count; i++)
            {
                index = _hitableIndices[i];
                if (!itemHelper.IsStopDestroying(index) && !board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                {
                    hitableIndices.Add(index);
                }
            }
            for (int i = 0; _lowPriorityHitableIndices != null && i < _lowPriorityHitableIndices.Count; i++)
            {
                index = _lowPriorityHitableIndices[i];
                if (!itemHelper.IsStopDestroying(index) && !board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                {
                    lowindices.Add(index);
                }
            }
            _hitableIndices = hitableIndices;
            _lowPriorityHitableIndices = lowindices;
        }

        List<int> CollectIndicesForColor()
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < board.count; i++)
            {
                if (board.GetItemAt(LayerId.Items, i).HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(i))
                {
                    indices.Add(i);
                }
            }
            return indices;
        }


        void CollectIndicesForColorObjectives(IDictionary<ColorId, int> objectiveColors)
        {
            // Colored, non-stop-destroying cells are grouped by color. Then, for each color of
            // each color winning condition, up to condition.amount minus the objective's value for
            // that color are added, picked at random by shuffling. For example, amount 20 and
            // objective value 15 for a color with 8 cells on the board adds 5 random cells; a
            // result of zero or less adds none.
            Dictionary<ColorId, IList<int>> colorIndicesAtBoard = new Dictionary<ColorId, IList<int>>();

            for (int i = 0; i < board.count; i++)
            {
                Entity item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(i))
                {
                    ColorId itemColor = item.GetComponent<ItemColor>(CId.ItemColor).id;
                    IList<int> indices;
                    if (!colorIndicesAtBoard.TryGetValue(itemColor, out indices))
                    {
                        // The new list is stored and assigned in one step, so the indices.Add
                        // below fills the dictionary entry.
                        colorIndicesAtBoard[itemColor] = indices = new List<int>();
                    }

                    indices.Add(i);
                }
            }
            for (int i = 0, len = level.colorWinningConditions.Count; i < len; i++)
            {
                ColorWinningCondition condition = level.colorWinningConditions[i];
                for (int j = 0, clen = condition.colors.Count; j < clen; j++)
                {
                    ColorId id = condition.colors[j];
                    IList<int> indices;
                    if (colorIndicesAtBoard.TryGetValue(id, out indices))
                    {
                        indices.Shuffle();
                        int amount = condition.amount - objectiveColors[id];
                        for (int k = 0, jlen = Math.Min(indices.Count, amount); k < jlen; k++)
                        {
                            int boardIndex = indices[k];
                            // Several conditions can list the same color, so cells already
                            // collected are skipped.
                            if (!_hitableIndices.Contains(boardIndex))
                                _hitableIndices.Add(boardIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 收集主矿井，飞碟droping状态物体
        /// </summary>
        private void CollectTreasureDropingItem()
        {
            // Each item carrying the treasure box component has its column scanned for blockers
            // and damageable items by CollectIndicesForDroppable.
            List<int> droppingIndice = board.FindItemIndicesWithComponent(LayerId.Items, CId.TreasrureBoxID);
            for (int i = 0; i < droppingIndice.Count; i++)
            {
                CollectIndicesForDroppable(droppingIndice[i]);
            }
        }

        void CollectIndicesForTypesObjectives(IDictionary<ItemTypeId, int> types)
        {
            // For each type winning condition, the target is the condition value plus the round's
            // extra amount, and the objective count for that type defaults to 0 when missing. Only
            // while that count is below the target are up to target minus count cells taken, in
            // the order itemHelper.GetIndices returns them. For example, target 10 and count 7
            // takes at most 3.
            foreach (KeyValuePair<ItemTypeId, int> objective in level.typeWinningConditions)
            {
                ItemTypeId itemType = objective.Key;
                int winningCondition = objective.Value + round.GetExtraWinningCondition(itemType);
                int amountLeft = 0;
                types.TryGetValue(itemType, out amountLeft);

                if (amountLeft < winningCondition)
                {
                    // Wheel objectives are not targeted directly; they switch to the
                    // alternative-target scan, and wheel cells are filtered out later by
                    // RemoveStopDestroyingIndex.
                    if (itemType == ItemTypeId.Wheel)
                    {
                        CollectAlternativeTargets();
                        continue;
                    }
                    List<int> itemIndicies = itemHelper.GetIndices(itemType);
                    bool droppable = itemHelper.IsDroppable(itemType);

                    for (int i = 0, jlen = Math.Min(itemIndicies.Count, winningCondition - amountLeft); i < jlen; i++)
                    {
                        int index = itemIndicies[i];
                        // When a target cell is under stop-destroying, every cell holding an item
                        // with the Key component is added instead of that cell.
                        if (itemHelper.IsStopDestroying(index))
                        {
                            List<int> tmpKeys = board.FindItemIndicesWithComponent(LayerId.Items, CId.Key);
                            for (int j = 0; j < tmpKeys.Count; j++)
                            {
                                if (!_hitableIndices.Contains(tmpKeys[j]))
                                {
                                    _hitableIndices.Add(tmpKeys[j]);
                                }
                            }
                        }
                        else
                        {
                            // Droppable types are served by clearing the cells in their column
                            // past them, not by hitting the item itself.
                            if (droppable)
                            {
                                CollectIndicesForDroppable(index);
                            }
                            else if (!_hitableIndices.Contains(index))
                            {
                                _hitableIndices.Add(index);
                            }
                        }
                    }
                }
            }
        }

        void CollectAlternativeTargets()
        {
            // Walks all board cells. A cell with any entity marked as an alternative target, and
            // not under stop-destroying, goes to the high-priority list and the scan of that cell
            // stops. Otherwise, the entity at position 1 of the cell's list is checked, and the
            // cell becomes a low-priority target if that entity is dissolvable and colored.
            foreach (int i in board.allIndices)
            {
                IList<Entity> items = board.GetItemsAt(i);
                bool highPriority = false;
                foreach (Entity item in items)
                {
                    if (item.HasComponent(CId.AlternativeHailstormTarget) && !itemHelper.IsStopDestroying(i))//!stopDestroying
                    {
                        _hitableIndices.Add(i);
                        highPriority = true;
                        break;
                    }
                }


                if (!highPriority)
                {
                    Entity item = items[1];

                    if (item.HasComponent(CId.Dissolvable) && item.HasComponent(CId.ItemColor) && !itemHelper.IsStopDestroying(i))
                    {
                        _lowPriorityHitableIndices.Add(i);
                    }
                }
            }
        }

        void CollectIndicesForDroppable(int droppableIndex)
        {
            // Scans the same column from the row after the droppable item to the last row.
            // Destructible blockers become high-priority targets. Other items with Hitpoints and
            // without CanExploding become low priority. Stop-destroying cells are skipped, as are
            // indices already in the list being added to, so repeated scans of one column add
            // nothing twice.
            int x = board.GetGridX(droppableIndex);

            for (int y = board.GetGridY(droppableIndex) + 1; y < board.height; y++)
            {
                int i = board.GetIndex(x, y);
                Entity e = board.GetItemAt(LayerId.Items, i);
                if (itemHelper.IsDestructableBlocker(i) && !_hitableIndices.Contains(i) && !itemHelper.IsStopDestroying(i)) //BLocker
                {
                    _hitableIndices.Add(i);
                }
                else if (e != null && e.HasComponent(CId.Hitpoints) && !_lowPriorityHitableIndices.Contains(i) && !e.HasComponent(CId.CanExploding) && !itemHelper.IsStopDestroying(i))
                {
                    _lowPriorityHitableIndices.Add(i);
                }
            }
        }

        void HitItems(int hitCount)
        {
            // Fills the volley to hitCount in stages, each stage only while still short: first
            // low-priority cells not already present, then any colored cell, then any item with
            // Hitpoints. Each stage's cells are shuffled and appended after the earlier ones, so
            // trimming keeps earlier stages first. For example, hitCount 5 with 2 high-priority
            // and 4 low-priority cells gives 6, trimmed to 5 keeping both high-priority cells. If
            // the board cannot supply 5, fewer are hit.
            _hitableIndices.Shuffle();
            if (_hitableIndices.Count < hitCount)//补充
            {
                _lowPriorityHitableIndices.Shuffle();
                // Dropping cells already in the high-priority list keeps any cell from being hit
                // twice.
                _lowPriorityHitableIndices.RemoveAll(_hitableIndices.Contains);
                _hitableIndices.AddRange(_lowPriorityHitableIndices);
            }
            ISkill skill;
            if (_hitableIndices.Count < hitCount)//一色
            {
                List<int> indices = CollectIndicesForColor();
                indices.RemoveAll(_hitableIndices.Contains);
                indices.Shuffle();
                _hitableIndices.AddRange(indices);
            }
            if (_hitableIndices.Count < hitCount)//hitpoint物体
            {
                List<int> indices = new List<int>();
                for (int i = 0; i < board.count; i++)
                {
                    Entity item = board.GetItemAt(LayerId.Items, i);
                    if (item.HasComponent(CId.Hitpoints) && !_hitableIndices.Contains(i) && !itemHelper.IsStopDestroying(i))
                    {
                        indices.Add(i);
                    }
                }
                indices.Shuffle();
                _hitableIndices.AddRange(indices);
            }


            if (_hitableIndices.Count > hitCount)  //裁剪
            {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }
            // Sorting after trimming makes the launch order follow board index; each cell's
            // position in this order sets its rocket delay.
            _hitableIndices.Sort();
            for (int i = 0; i < _hitableIndices.Count; i++)
            {
                int index = _hitableIndices[i];
                hitAllLayers.Dispatch(index, false);
                PlayAnimation(index, i);


            }
            skill = skillDic.getSkillByID(companion.skillID);
            // The boss takes damage once for the whole volley, using the final index list and the
            // skill's bossDamage.
            hitBoss.Dispatch(_hitableIndices, skill.bossDamage, true);
        }

        /// <summary>
        /// Only adjusts an existing Activated event; an item without ItemEvents or without that
        /// event is left unchanged.
        /// </summary>
        void DelayActivate(Entity item, float delayTime)
        {
            ItemEvents itemEvents = item.GetComponent<ItemEvents>(CId.ItemEvents);
            if (itemEvents != null)
            {
                ItemEvents.Event event_ = itemEvents.GetEventByID(ItemEventId.Activated);
                if (event_ != null)
                {
                    event_.delay = delayTime;
                }
            }
        }

        void PlayAnimation(int targetIndex, int count)
        {
            // Queues one rocket: an Appear event on the projectile launches it at 0.5 s plus 0.16
            // s per earlier rocket, and the target reacts 1.6 s after launch. For example, the
            // third rocket (count 2) launches at 0.82 s and lands at 2.42 s.
            Vector3 targetPosition = board.GetScreenPos(targetIndex);
            ItemEvents itemEvents = companion.item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event event_ = new ItemEvents.Event { id = ItemEventId.Appear };
            event_.delay = .5f + count * 0.16f;
            event_.options.Add("targetPosition", targetPosition);
            event_.options.Add("type", ProjectileType.Rocket);
            event_.options.Add("targetDepth", targetIndex);
            itemEvents.events.Add(event_);


            Entity target = board.GetItemAt(LayerId.Items, targetIndex);
            float delayTime = .5f + count * 0.16f + 1.6f;
            // An already activated target gets its activation postponed to the landing time
            // instead of receiving an extra Hit event.
            if (target.HasComponent(CId.Activated))
            {
                DelayActivate(target, delayTime);
            }
            else
            {
                ItemEvents targetItemEvents = target.EnsureComponent<ItemEvents>(CId.ItemEvents);
                event_ = new ItemEvents.Event { id = ItemEventId.Hit };
                event_.delay = delayTime;
                targetItemEvents.events.Add(event_);
            }
        }


        protected virtual bool CanPlaceSpecial(int index)
        {
            // Stop-destroying cells are rejected first. Skills with selection above 0 use the
            // placement rule: no swap-blocking entity in the cell and at least one colored,
            // non-climbing one. Other skills accept any cell that is not blocking or glued.
            int activatedCompanionSkillId = companion.skillID;
            ISkill skill = skillDic.getSkillByID(activatedCompanionSkillId);
            // check if stop destroying is active, if so not applying the skill
            if (itemHelper.IsStopDestroying(index))
                return false;

            if(skill.selection > 0)
            {
                // special not allowed on items with swapblocker constraint
                // special only allowed on items with color or type
                IList<Entity> items = board.GetItemsAt(index);

                bool swapBlocking = false;
                bool colored = false;
                foreach (Entity item in items)
                {
                    swapBlocking |= item.HasComponent(CId.SwapBlocking);
                    colored |= item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Climbing);
                }

                return !swapBlocking && colored;
            }
            else
            {
                if (itemHelper.IsBlockingOrGlue(index))
                {
                    return false;
                }
            }


            return true;
        }
    }
}
