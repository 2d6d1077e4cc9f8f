/*
 * Fires a burst of rockets from a companion at chosen board cells. Execute checks the activated
 * cell and creates the companion's boost item. ProcessBoost then fills a primary and a fallback
 * list of cell indices from unmet colour and type goals and from cells below treasure boxes, and
 * removes cells that stop destroying or hold a wheel. HitItems tops up and trims the set to the
 * skill's param_1 count. Each chosen cell is hit on all layers and given a staggered rocket
 * animation, and the whole list goes to the boss hit signal.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using strange.extensions.injector.api;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateForceRocketCompanion : ActivateCompanion
    {
        /// <summary>
        /// Primary target cells, filled by the objective and treasure collectors, filtered, then
        /// topped up and trimmed to the hit count in HitItems.
        /// </summary>
        private List<int> _hitableIndices = new List<int>();
        /// <summary>
        /// Fallback cells, used only when the primary list holds fewer than the hit count; entries
        /// already in the primary list are dropped before merging.
        /// </summary>
        private List<int> _lowPriorityHitableIndices = new List<int>();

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

        public override void Execute() {
            // When the activated cell is rejected, no item is created, nothing is hit and no phase
            // is entered.
            if (CanPlaceSpecial(activatedIndex))
            {
                skillType = CompanionTypeId.S_ActivateForceRocket_5;
                // The boost item must exist before ProcessBoost runs, because PlayAnimation adds
                // one Appear event per rocket to companion.item.
                companion.item = cache.CreateEntity();
                itemFactory.InitBoostItem_5(companion.item);
                ActivatedCompanion();
                this.ProcessBoost();
                // Entered last, after every Appear and Hit event for this boost has been queued.
                this.gamePhases.Enter (PhaseType.RenderBoostAnimation);
            }
        }

        protected void ProcessBoost() {
            // Both lists are cleared first so that targets from an earlier run do not carry over.
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();
			var objectiveColors = this.objectives.colors;
			var objectiveTypes = this.objectives.types;

			if (objectiveColors.Count > 0)
			{
                CollectIndicesForColorObjectives(objectiveColors);
			}

			if (objectiveTypes.Count > 0)
			{
                CollectIndicesForTypesObjectives(objectiveTypes);
			}

            CollectTreasureDropingItem();

            // Filtering runs after every collector and before HitItems, so the top-up sources
            // added inside HitItems do not pass through this filter.
            RemoveStopDestroyingIndex();

            // The skill's param_1 is the rocket count; for example, 6 means at most six cells are
            // hit.
            var amount = skillDic.getSkillByID(companion.skillID).param_1;
            HitItems(amount);

            audioService.Play(AudioId.BoostKittyRockets,true);
        }

        private void RemoveStopDestroyingIndex() {

            List<int> temp = new List<int>();
            List<int> lowTemp = new List<int>();
            int index = 0;
            for (int i = 0; _hitableIndices != null && i < _hitableIndices.Count; i++)
            {
                index = _hitableIndices[i];

                // A cell is dropped from both lists when the helper says it stops destroying or
                // its items-layer entity is a wheel. Both lists are rebuilt rather than edited in
                // place.
                if(itemHelper.IsStopDestroying(index) || board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                    continue;

                temp.Add(index);
            }

            for (int i = 0; _lowPriorityHitableIndices != null && i < _lowPriorityHitableIndices.Count; i++)
            {
                index = _lowPriorityHitableIndices[i];

                if(itemHelper.IsStopDestroying(index) || board.GetItemAt(LayerId.Items, index).HasComponent(CId.Wheel))
                    continue;

                lowTemp.Add(index);
            }

            _hitableIndices = temp;
            _lowPriorityHitableIndices = lowTemp;

        }

        private void CollectTreasureDropingItem() {
            // Each treasure box contributes the cells in its own column that lie after it in grid
            // Y.
            List<int> treasureIndices = board.FindItemIndicesWithComponent(LayerId.Items, CId.TreasrureBoxID);

            for (int i = 0; i < treasureIndices.Count; i++) {
                CollectIndicesForDroppable(treasureIndices[i]);
            }
        }

        /// <summary>
        /// Returns every items-layer cell that has a colour, in board order; HitItems uses it as
        /// its second top-up source.
        /// </summary>
        private List<int> CollectIndicesForColor() {
            List<int> hitIndices = new List<int>();
            for (int i = 0; i < board.count; i++)
            {
                Entity item = board.GetItemAt(LayerId.Items, i);
                if (!item.HasComponent(CId.ItemColor))
                    continue;
                hitIndices.Add(i);
            }

            return hitIndices;
        }

        private void CollectIndicesForColorObjectives(IDictionary<ColorId, int> objectiveColors)
        {
            // Groups item cells by colour so each winning condition can draw directly from its
            // colour's cells.
            Dictionary<ColorId, IList<int>> itemIndicesForColor = new Dictionary<ColorId, IList<int>>();
            for (int i = 0; i < board.count; i++)
            {
                Entity item = board.GetItemAt(LayerId.Items, i);
                if (!item.HasComponent(CId.ItemColor))
                    continue;
                ColorId color = item.GetComponent<ItemColor>(CId.ItemColor).id;
                IList<int> indices;
                if (!itemIndicesForColor.TryGetValue(color, out indices))
                {
                    itemIndicesForColor[color] = indices = new List<int>();
                }
                indices.Add(i);
            }

            for (int i = 0, count = level.colorWinningConditions.Count; i < count; i++)
            {
                ColorWinningCondition condition = level.colorWinningConditions[i];
                for (int j = 0, colorCount = condition.colors.Count; j < colorCount; j++)
                {
                    ColorId colorId = condition.colors[j];
                    IList<int> hittableIndices;
                    if(itemIndicesForColor.TryGetValue(colorId, out hittableIndices))
                    {
                        // Shuffling picks at random which cells of this colour are hit; a colour
                        // listed under several conditions is reshuffled each time.
                        hittableIndices.Shuffle();
                        // This is the remaining count for the colour. A goal of 20 with 14
                        // collected gives 6, so at most 6 cells of that colour are added; zero or
                        // a negative value adds none.
                        int numHits = condition.amount - objectiveColors[colorId];
                        for (int k = 0, numHitable = Math.Min(hittableIndices.Count, numHits); k < numHitable; k++)
                        {
                            int index = hittableIndices[k];
                            if (!_hitableIndices.Contains(index))
                                _hitableIndices.Add(index);
                        }
                    }
                } 
            }
        }

        private void CollectIndicesForTypesObjectives(IDictionary<ItemTypeId, int> types)
        {
            foreach(var objective in level.typeWinningConditions)
            {
                var id = objective.Key;
                // The goal includes the round's extra requirement for this type. For example, 10
                // plus 2 extra with 7 collected leaves up to 5 indices to take.
                var targetAmount = objective.Value + round.GetExtraWinningCondition(id);
                var currentAmount = 0;
                types.TryGetValue(id, out currentAmount);
                // Types already at or above their goal add nothing.
                if(currentAmount >= targetAmount)
                    continue;

                // Wheel goals are served by alternative targets instead of by the type's own
                // cells.
                if(id == ItemTypeId.Wheel) 
                {
                    CollectAlternativeTargets();
                    continue;
                }

                List<int> indices = itemHelper.GetIndices(id);
                bool isDroppable = itemHelper.IsDroppable(id);
                for (int i = 0, count = Math.Min(indices.Count, targetAmount - currentAmount); i < count; i++)
                {
                    int index = indices[i];
                    // A locked cell is not targeted itself; every key on the board is added
                    // instead, each only once.
                    if (board.GetItemAt(LayerId.Covers, index).HasComponent(CId.Lock))
                    {
                        var key = board.FindItemIndicesWithComponent(LayerId.Items, CId.Key);
                        for (int j = 0; j < key.Count; j++) {
                            if (!_hitableIndices.Contains(key[j])) {
                                _hitableIndices.Add(key[j]);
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

        private void CollectAlternativeTargets()
        {
            foreach(var index in board.allIndices)
            {
                var entities = board.GetItemsAt(index);
                bool found = false;
                foreach(var entity in entities)
                {
                    // Any entity in the cell marked as an alternative target puts the cell in the
                    // primary list, and the search stops at the first match.
                    if(entity.HasComponent(CId.AlternativeHailstormTarget))
                    {
                        _hitableIndices.Add(index);
                        found = true;
                        break;
                    }
                }

                if(!found)
                {
                    // Without such a match, the entry at position 1 of the cell's list makes the
                    // cell a fallback if it both dissolves and has a colour.
                    var item = entities[1];
                    if(item.HasComponent(CId.Dissolvable) && item.HasComponent(CId.ItemColor))
                        _lowPriorityHitableIndices.Add(index);
                }
            }
        }

        private void CollectIndicesForDroppable(int droppableIndex)
        {
            int gridX = board.GetGridX(droppableIndex);
            // Walks the droppable's column from the next grid row up to board.height - 1. For
            // example, from Y 3 on a board of height 9 it checks rows 4 to 8.
            for (int i = board.GetGridY(droppableIndex) + 1; i < board.height; ++i)
            {
                var index = board.GetIndex(gridX, i);
                var item = board.GetItemAt(LayerId.Items, index);
                // Destructible blockers become primary targets; other cells with hitpoints whose
                // item does not explode become fallbacks.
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

        private void HitItems(int hitCount) {
            // Shuffling before the top-ups means any surplus of primary targets is cut at random
            // by the trim below.
            _hitableIndices.Shuffle();

            // The top-ups run in order, each only while the list is still short: fallbacks, then
            // coloured cells, then any cell with hitpoints, skipping cells already chosen. For
            // example, with a count of 5, 3 primaries and 4 fallbacks make 7, which skips the
            // later sources and is cut to 5.
            if (_hitableIndices.Count < hitCount) {
                _lowPriorityHitableIndices.Shuffle();
                _lowPriorityHitableIndices.RemoveAll(_hitableIndices.Contains);
                _hitableIndices.AddRange(_lowPriorityHitableIndices);
            }

            if (_hitableIndices.Count < hitCount) {
                List<int> indices = CollectIndicesForColor();
                indices.RemoveAll(_hitableIndices.Contains);
                indices.Shuffle();
                _hitableIndices.AddRange(indices);
            }

            if (_hitableIndices.Count < hitCount)
            {
                List<int> indices = new List<int>();
                for (int i = 0; i < board.count; i++)
                {
                    Entity item = board.GetItemAt(LayerId.Items, i);
                    if (!item.HasComponent(CId.Hitpoints) || _hitableIndices.Contains(i))
                        continue;
                    indices.Add(i);
                }
                indices.Shuffle();
                _hitableIndices.AddRange(indices);
            }

            // The trim keeps the first hitCount entries, so the shuffled primaries at the front
            // win over anything appended later.
            if (_hitableIndices.Count > hitCount) {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }

            // Sorting after the random choice sets the firing order by cell index, and i then
            // staggers each rocket's timing.
            _hitableIndices.Sort();
            for (int i = 0; i < _hitableIndices.Count; i++) {
                int index = _hitableIndices[i];
                hitAllLayers.Dispatch(index, true);
                PlayAnimation(index, i);
            }

            ISkill skills = skillDic.getSkillByID(companion.skillID);

            // The boss receives the final list together with the skill's boss damage.
            hitBoss.Dispatch(_hitableIndices, skills.bossDamage, true);
        }

        /// <summary>
        /// Moves an item's existing Activated event to the given delay. Items without events, or
        /// without that event, are left unchanged.
        /// </summary>
        private void DelayActivate(Entity item, float delayTime) {
            ItemEvents itemEvents = item.GetComponent<ItemEvents>(CId.ItemEvents);
            if (itemEvents != null) {
                ItemEvents.Event e = itemEvents.GetEventByID(ItemEventId.Activated);
                if (e != null) {
                    e.delay = delayTime;
                }
            }
        }

        private void PlayAnimation(int targetIndex, int count) {
            Vector3 targetPosition = (Vector3)board.GetScreenPos(targetIndex);

            ItemEvents events = companion.item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event e = new ItemEvents.Event();
            e.id = ItemEventId.Appear;
            // Each rocket launches 0.16 s after the previous one, starting at 0.5 s; the third
            // rocket (count 2) appears at 0.82 s.
            e.delay = 0.5f + count * 0.16f;
            e.options.Add("targetPosition", targetPosition);
            e.options.Add("type", ProjectileType.Rocket);
            e.options.Add("targetDepth", targetIndex);
            events.events.Add(e);

            Entity item = board.GetItemAt(LayerId.Items, targetIndex);
            // The target reacts 1.6 s after its rocket appears, so the third rocket's target gets
            // 2.42 s.
            float delayTime = 0.5f + count * 0.16f + 1.6f;
            // An item that is already activated has its activation delayed rather than receiving a
            // separate Hit event.
            if (item.HasComponent(CId.Activated)) {
                this.DelayActivate(item, delayTime);
            }
            else {
                ItemEvents events_target = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                e = new ItemEvents.Event();
                e.id = ItemEventId.Hit;
                e.delay = delayTime;
                events_target.events.Add(e);
            }

        }

        protected virtual bool CanPlaceSpecial(int index)
        {
            int skillId = companion.skillID;
            // Skills with a positive selection value need a cell without swap blocking that holds
            // at least one coloured item that is not climbing.
            if(skillDic.getSkillByID(skillId).selection > 0)
            {
                IList<Entity> items = this.board.GetItemsAt(index);
                bool swapBlocking = false;
                bool itemColorRequired = false;
                foreach (Entity item in items)
                {
                    swapBlocking |= item.HasComponent(CId.SwapBlocking);
                    itemColorRequired |= item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Climbing);
                }

                return !swapBlocking && itemColorRequired;
            }
            // Other skills accept any cell the helper does not report as blocking or glued.
            if (itemHelper.IsBlockingOrGlue(index))
            {
                return false;
            }
            return true;
        }
    }
}
