/*
 * Fires a randomly sized volley of rockets at cells chosen to advance the level's goals. Execute
 * checks the tapped cell and builds a projectile entity for the companion. ProcessBoost then
 * gathers high- and low-priority target indices from color goals, item-type goals and treasure
 * columns, filters out protected cells, rolls the rocket count and hands off to HitItems. HitItems
 * tops up the list from fallbacks, trims and sorts it, dispatches a hit per cell with a staggered
 * rocket animation and reports the cells to the boss.
 */
using System;
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
using UnityEngine;
using Alsanor.Foundation;

namespace TorreDor
{
    public class RandomSkillRocketCompanion : ActivateCompanion
    {
        /// <summary>
        /// These are the preferred target indices. The list is cleared at the start of each
        /// ProcessBoost and replaced by a filtered copy in RemoveStopDestroyingIndex.
        /// </summary>
        List<int> _hitableIndices = new List<int>();
        /// <summary>
        /// These are fallback targets, used only when the preferred list is shorter than the rocket
        /// count.
        /// </summary>
        List<int> _lowPriorityHitableIndices = new List<int>();

        [Inject]
        public IItemFactory itemFactory { get; set; }
        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }
        [Inject]
        public IGamePhases gamePhases { get; set; }

        [Inject]
        public ILevel level { get; set; }
        [Inject]
        public IItemHelper itemHelper { get; set; }
        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        [Inject]
        public IEntityCache cache { get; set; }
        /// <summary>
        /// If the cell is refused, nothing is created and no phase is entered. Otherwise the
        /// projectile entity must exist before ProcessBoost, because PlayAnimation adds its appear
        /// events to companion.item.
        /// </summary>
        public override void Execute()
        {
            if (CanPlaceSpecial(activatedIndex))
            {
                skillType = CompanionTypeId.S_Christmas_Rocket;
                companion.item = cache.CreateEntity();
                itemFactory.InitBoostItem_5(companion.item);

                ActivatedCompanion();
                ProcessBoost();
                gamePhases.Enter(PhaseType.RenderBoostAnimation);
            }
        }

        /// <summary>
        /// Collection order sets priority: color goals, then type goals, then treasure columns.
        /// Protected cells are filtered only from these collected lists, before HitItems adds any
        /// fallback indices.
        /// </summary>
        protected void ProcessBoost()
        {
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();

            IDictionary<ColorId, int> colorObjectives = this.objectives.colors;
            IDictionary<ItemTypeId, int> typeObjectives = this.objectives.types;

            if (colorObjectives.Count > 0)
            {
                CollectIndicesForColorObjectives(colorObjectives);
            }
            if (typeObjectives.Count > 0)
            {
                CollectIndicesForTypesObjectives(typeObjectives);
            }
            CollectTreasureDropingItem();

            RemoveStopDestroyingIndex();


            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int param1 = skill.param_1;
            int param2 = skill.param_2;
            string[] param3 = skill.param_3.Split(',');

            // The rocket count uses a weighted table: param_3 holds percentage buckets for param_1
            // + i rockets. With "70,30" and a roll of 85: 85 > 70 leaves 15, and 15 <= 30, so
            // count = param_1 + 1. A roll past every bucket gives 0 rockets.
            int score = UnityEngine.Random.Range(1, 101);
            int count = 0;
            for (int i = 0; i < param3.Length; i++)
            {
                int limit = param3[i].ToInt(0, true);
                if (score <= limit)
                {
                    count = param1 + i;
                    break;
                }
                else
                {
                    score -= param3[i].ToInt(0, true);
                }
            }
            int hitCount = count;
            HitItems(hitCount);
            audioService.Play(AudioId.BoostKittyRockets, true);
        }

        /// <summary>
        /// Drops any index that itemHelper reports as stop-destroying, or whose items-layer entity
        /// has a Wheel, from both lists. The fields are replaced by new lists rather than edited in
        /// place.
        /// </summary>
        private void RemoveStopDestroyingIndex()
        {
            List<int> filteredHitableIndices = new List<int>();
            List<int> filteredLowPriorityHitableIndices = new List<int>();

            int index = 0;
            for (int i = 0; (_hitableIndices != null && i < _hitableIndices.Count); ++i)
            {
                index = _hitableIndices[i];
                if (!itemHelper.IsStopDestroying(index) && !board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                {
                    filteredHitableIndices.Add(index);
                }
            }
            for (int i = 0; (_lowPriorityHitableIndices != null && i < _lowPriorityHitableIndices.Count); ++i)
            {
                index = _lowPriorityHitableIndices[i];
                if (!itemHelper.IsStopDestroying(index) && !board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                {
                    filteredLowPriorityHitableIndices.Add(index);
                }
            }

            _hitableIndices = filteredHitableIndices;
            _lowPriorityHitableIndices = filteredLowPriorityHitableIndices;
        }

        /// <summary>
        /// Each item with a treasure-box component adds targets from its column through
        /// CollectIndicesForDroppable.
        /// </summary>
        void CollectTreasureDropingItem()
        {
            List<int> treasures = board.FindItemIndicesWithComponent(LayerId.Items, CId.TreasrureBoxID);
            for (int i = 0; i < treasures.Count; i++)
            {
                CollectIndicesForDroppable(treasures[i]);
            }
        }

        /// <summary>
        /// Returns every board index whose items-layer entity has a color. HitItems uses it as the
        /// third fallback.
        /// </summary>
        List<int> CollectIndicesForColor()
        {
            List<int> colors = new List<int>();
            for (int i = 0; i < board.count; i++)
            {
                Entity cur = board.GetItemAt(LayerId.Items, i);
                if (cur.HasComponent(CId.ItemColor))
                {
                    colors.Add(i);
                }
            }
            return colors;
        }

        /// <summary>
        /// Colored items are first grouped by color. For each color named in a color winning
        /// condition, that color's positions are shuffled and up to the remaining amount are taken.
        /// For example, an amount of 20 with 15 already counted takes at most 5. A remaining amount
        /// of 0 or less takes none.
        /// </summary>
        void CollectIndicesForColorObjectives(IDictionary<ColorId, int> objectiveColors)
        {
            Dictionary<ColorId, IList<int>> hitableColors = new Dictionary<ColorId, IList<int>>();
            for (int i = 0; i < board.count; i++)
            {
                Entity cur = board.GetItemAt(LayerId.Items, i);
                if (cur.HasComponent(CId.ItemColor))
                {
                    ColorId color = cur.GetComponent<ItemColor>(CId.ItemColor).id;
                    if (!hitableColors.TryGetValue(color, out IList<int> indices))
                    {
                        hitableColors[color] = indices = new List<int>();
                    }
                    indices.Add(i);
                }
            }
            for (int i = 0, n1 = level.colorWinningConditions.Count; i < n1; i++)
            {
                var compareColor = level.colorWinningConditions[i];
                for (int j = 0, n2 = compareColor.colors.Count; j < n2; j++)
                {
                    ColorId colorId = compareColor.colors[j];
                    if (hitableColors.TryGetValue(colorId, out IList<int> indices))
                    {
                        indices.Shuffle();
                        int remainingAmount = (compareColor.amount - objectiveColors[colorId]);
                        for (int k = 0, n3 = Math.Min(indices.Count, remainingAmount); k < n3; k++)
                        {
                            int index = indices[k];
                            if (!_hitableIndices.Contains(index))
                                _hitableIndices.Add(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cap for each type goal is its amount plus the round's extra requirement. A type
        /// missing from the counts is treated as 0 collected. For example, an amount of 10, extra 2
        /// and 9 collected allows up to 3 targets.
        /// </summary>
        void CollectIndicesForTypesObjectives(IDictionary<ItemTypeId, int> types)
        {
            foreach (var compareType in level.typeWinningConditions)
            {
                ItemTypeId typeId = compareType.Key;
                int amount = compareType.Value;
                int addtionalAmount = round.GetExtraWinningCondition(typeId);
                int currentAmount = 0;
                int maximumAmount = amount + addtionalAmount;
                types.TryGetValue(typeId, out currentAmount);
                if (currentAmount < maximumAmount)
                {
                    // Wheel goals do not target wheels directly. They gather alternative targets
                    // instead, which fits wheels being filtered out later.
                    if (typeId == ItemTypeId.Wheel)
                    {
                        CollectAlternativeTargets();
                    }
                    else
                    {
                        List<int> destroyableItemIndices = itemHelper.GetIndices(typeId);
                        bool isDroppable = itemHelper.IsDroppable(typeId);
                        for (int k = 0, n1 = Math.Min(destroyableItemIndices.Count, maximumAmount - currentAmount); k < n1; k++)
                        {
                            int index = destroyableItemIndices[k];
                            // A goal item under a lock is not targeted itself; every key on the
                            // board is targeted instead. Droppable goal items target their column
                            // instead of themselves.
                            if (board.GetItemAt(LayerId.Covers, index).HasComponent(CId.Lock))
                            {
                                List<int> keyIndices = board.FindItemIndicesWithComponent(LayerId.Items, CId.Key);
                                for (int i = 0; i < keyIndices.Count; i++)
                                {
                                    if (!_hitableIndices.Contains(keyIndices[i]))
                                    {
                                        _hitableIndices.Add(keyIndices[i]);
                                    }
                                }
                            }
                            else if (isDroppable)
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

        /// <summary>
        /// Scans every board index. A cell holding any item with the alternative-target component
        /// becomes a preferred target. Otherwise the cell is a low-priority target when the second
        /// entry of its item list is both dissolvable and colored.
        /// </summary>
        void CollectAlternativeTargets()
        {
            for (int i = 0, n = board.allIndices.Count; i < n; i++)
            {
                int curIndex = board.allIndices[i];
                IList<Entity> items = board.GetItemsAt(curIndex);
                bool foundAlternativeTarget = false;
                for (int j = 0, n2 = items.Count; j < n2; j++)
                {
                    Entity cur = items[j];
                    if (cur.HasComponent(CId.AlternativeHailstormTarget))
                    {
                        _hitableIndices.Add(curIndex);
                        foundAlternativeTarget = true;
                        break;
                    }
                }
                if (!foundAlternativeTarget)
                {
                    Entity onLoad = items[1];
                    if (onLoad.HasComponent(CId.Dissolvable) && onLoad.HasComponent(CId.ItemColor))
                    {
                        _lowPriorityHitableIndices.Add(curIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the droppable's column from the next larger y to the last row. Destructible
        /// blockers become preferred targets. Items with hitpoints that cannot explode become
        /// low-priority targets. Each index is added to a list only if that list does not already
        /// hold it.
        /// </summary>
        void CollectIndicesForDroppable(int droppableIndex)
        {
            int x = board.GetGridX(droppableIndex);
            int startY = (board.GetGridY(droppableIndex) + 1);
            for (int y = startY; y < board.height; y++)
            {
                int index = board.GetIndex(x, y);
                Entity item = board.GetItemAt(LayerId.Items, index);
                if (itemHelper.IsDestructableBlocker(index) && !_hitableIndices.Contains(index))
                {
                    _hitableIndices.Add(index);
                }
                else if (item != null && item.HasComponent(CId.Hitpoints) && !_lowPriorityHitableIndices.Contains(index) && !item.HasComponent(CId.CanExploding))
                {
                    _lowPriorityHitableIndices.Add(index);
                }
            }
        }

        /// <summary>
        /// The fallbacks fill in order, each shuffled before it is appended: low-priority cells,
        /// then colored cells not yet listed, then cells with hitpoints not yet listed. For
        /// example, with 5 rockets, 2 preferred and 1 low-priority target, the colored cells supply
        /// the rest.
        /// </summary>
        void HitItems(int hitCount)
        {
            _hitableIndices.Shuffle();
            if (_hitableIndices.Count < hitCount)
            {
                _lowPriorityHitableIndices.Shuffle();
                _hitableIndices.AddRange(_lowPriorityHitableIndices);
            }
            if (_hitableIndices.Count < hitCount)
            {
                List<int> hitableNormalIndices = CollectIndicesForColor();
                hitableNormalIndices.RemoveAll(_hitableIndices.Contains);
                hitableNormalIndices.Shuffle();
                _hitableIndices.AddRange(hitableNormalIndices);
            }
            if (_hitableIndices.Count < hitCount)
            {
                List<int> destructableIndices = new List<int>();
                for (int i = 0; i < board.count; i++)
                {
                    if (board.GetItemAt(LayerId.Items, i).HasComponent(CId.Hitpoints) && !_hitableIndices.Contains(i))
                    {
                        destructableIndices.Add(i);
                    }
                }
                destructableIndices.Shuffle();
                _hitableIndices.AddRange(destructableIndices);
            }

            // Trimming happens before sorting, so the targets are chosen at random. The hits and
            // rocket delays then run in ascending index order.
            if (_hitableIndices.Count > hitCount)
            {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }
            _hitableIndices.Sort();
            for (int i = 0; i < _hitableIndices.Count; i++)
            {
                int index = _hitableIndices[i];
                hitAllLayers.Dispatch(index, true);
                PlayAnimation(index, i);
            }

            // The boss receives the skill's bossDamage value, not the number of cells hit.
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            hitBoss.Dispatch(_hitableIndices, skill.bossDamage, true);
        }

        /// <summary>
        /// Only the delay of an existing Activated event is changed. If the item has no event list
        /// or no such event, nothing happens.
        /// </summary>
        void DelayActivate(Entity item, float delayTime)
        {
            ItemEvents events = item.GetComponent<ItemEvents>(CId.ItemEvents);
            if (events != null)
            {
                var ev = events.GetEventByID(ItemEventId.Activated);
                if (ev != null)
                {
                    ev.delay = delayTime;
                }
            }
        }

        /// <summary>
        /// The rocket appears after 0.5 + 0.16·order seconds, and the target reacts 1.6 s later.
        /// For order 3 that is 0.98 s and 2.58 s. An already activated target has its activation
        /// delayed to the hit time instead of receiving a Hit event.
        /// </summary>
        void PlayAnimation(int targetIndex, int count)
        {
            Vector3 targetPosition = board.GetScreenPos(targetIndex);
            var events = companion.item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var ev = new ItemEvents.Event { id = ItemEventId.Appear };
            ev.delay = 0.5f + count * 0.16f;
            ev.options.Add("targetPosition", targetPosition);
            ev.options.Add("type", ProjectileType.Rocket);
            ev.options.Add("targetDepth", targetIndex);
            events.events.Add(ev);

            Entity targetItem = board.GetItemAt(LayerId.Items, targetIndex);
            float hitTime = 0.5f + count * 0.16f + 1.6f;
            if (targetItem.HasComponent(CId.Activated))
            {
                DelayActivate(targetItem, hitTime);
            }
            else
            {
                var itemTargetEvents = targetItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var itemTargetEvent = new ItemEvents.Event { id = ItemEventId.Hit };
                itemTargetEvent.delay = hitTime;
                itemTargetEvents.events.Add(itemTargetEvent);
            }
        }

        /// <summary>
        /// Skills with a positive selection need a cell with no swap-blocking item and at least one
        /// colored, non-climbing item. Other skills refuse only cells that itemHelper reports as
        /// blocking or glued.
        /// </summary>
        protected virtual bool CanPlaceSpecial(int index)
        {
            int skillID = companion.skillID;
            ISkill skill = this.skillDic.getSkillByID(skillID);
            if (skill.selection > 0)
            {
                IList<Entity> indexItems = board.GetItemsAt(index);
                bool blocked = false;
                bool onLoad = false;
                foreach (Entity indexItem in indexItems)
                {
                    blocked |= indexItem.HasComponent(CId.SwapBlocking);
                    onLoad |= indexItem.HasComponent(CId.ItemColor)
                                && !indexItem.HasComponent(CId.Climbing);
                }
                return !blocked && onLoad;
            }
            else if (itemHelper.IsBlockingOrGlue(index))
            {
                return false;
            }
            return true;
        }
    }
}
