/*
 * Implements the Hailstorm boost, which strikes three board cells chosen to advance the level's
 * unfinished objectives. Color objectives contribute random cells of each goal color up to the
 * remaining count. Type objectives contribute the goal items themselves, cells in later grid rows
 * of a droppable goal's column, or alternative targets for wheels. HitItems tops up from lower
 * priority candidates and then from any item with hitpoints, trims to three, hits every layer at
 * each target, damages the boss, queues one rocket animation per target on the boost item and
 * shows the companion. ProcessBoost always returns true, so every use is charged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class AcceptHailstormBoost : AcceptBoost
	{
        private List<int> _hitableIndices = new List<int>();
        private List<int> _lowPriorityHitableIndices = new List<int>();

        /// <summary>
        /// Number of targets struck per use.
        /// </summary>
        private const int HIT_COUNT = 3;

        [Inject] public IObjectives objectives { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IBoard board { get; set; }
        [Inject] public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject] public IItemHelper itemHelper { get; set; }
        [Inject] public ShowCompanionCharacterSignal showCompanionAtPositionSignal { get; set; }
        [Inject] public SetCompanionCharacterStateSignal setCompanionCharacterStateSignal { get; set; }
        [Inject] public HitBossSignal hitBoss { get; set; }
        [Inject] public ISkillDic skillDic { get; set; }

        protected override BoostType boostType { get{ return BoostType.Hailstorm; } }

		protected override bool ProcessBoost()
		{
            // Both candidate lists are fields kept on the command, so they are emptied first; the
            // collectors append to them and HitItems consumes them.
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();
            IDictionary<ColorId, int> objectiveColors = objectives.colors;
            
            IDictionary<ItemTypeId, int> objectiveTypes = objectives.types;

            if (objectiveColors.Count > 0)
            {
                CollectIndicesForColorObjectives(objectiveColors);
            }
            
            if (objectiveTypes.Count > 0)
            {
                CollectIndicesForTypesObjectives(objectiveTypes);
            }

            HitItems(HIT_COUNT);
            audioService.Play(AudioId.BoostKittyRockets, true);
            return true;
		}

        private void CollectIndicesForColorObjectives(IDictionary<ColorId, int> objectiveColors)
        {
            // Groups every board index by the color of its item; a color found at cells 2, 7 and 9
            // maps to [2, 7, 9].
            var colorMap = new Dictionary<ColorId, IList<int>>();

            for (int i = 0; i < board.count; i++)
            {
                var item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.ItemColor))
                {
                    ColorId colorId = item.GetComponent<ItemColor>(CId.ItemColor).id;
                    
                    IList<int> colorIndices;
                    if (!colorMap.TryGetValue(colorId, out colorIndices))
                    {
                        colorMap[colorId] = colorIndices = new List<int>();
                    }
                    colorIndices.Add(i);						
                }
            }


            for (int i = 0, count = level.colorWinningConditions.Count; i < count; i++)
            {
                ColorWinningCondition condition = level.colorWinningConditions[i];
                for (int j = 0, colorCount = condition.colors.Count; j < colorCount; j++)
                {
                    ColorId colorId = condition.colors[j];
                    IList<int> indices;
                    if (colorMap.TryGetValue(colorId, out indices))
                    {
                        // Shuffling before taking the first entries picks random cells of the
                        // color instead of the first ones in board order.
                        indices.Shuffle();
                        // The goal amount minus the value stored in objectives.colors; with amount
                        // 10 and 7 stored, at most 3 cells are added, and a zero or negative
                        // result adds none.
                        int remainingCount = condition.amount - objectiveColors[colorId];
                        for (int k = 0, hitCount = Math.Min(indices.Count, remainingCount); k < hitCount; k++)
                        {
                            var index = indices[k];
                            // A cell can match several conditions, so duplicates are skipped.
                            if (!_hitableIndices.Contains(index))
                                _hitableIndices.Add(index);
                        }							
                    }
                }
            }

        }
        private void CollectIndicesForTypesObjectives(IDictionary<ItemTypeId, int> types)
        {
            foreach (KeyValuePair<ItemTypeId, int> winningCondition in level.typeWinningConditions)
            {
                ItemTypeId typeId = winningCondition.Key;
                // The level's goal for the type plus any extra the round adds; a type absent from
                // the dictionary counts as zero collected, and goals already met are skipped.
                int requiredCount = winningCondition.Value + round.GetExtraWinningCondition(typeId);
                int collectedCount = 0;
                types.TryGetValue(typeId, out collectedCount);
                if (collectedCount < requiredCount)
                {
                    // Wheel goals are not hit directly; cells carrying AlternativeHailstormTarget
                    // become preferred targets instead.
                    if (typeId == ItemTypeId.Wheel)
                    {
                        CollectAlternativeTargets();
                    }
                    else
                    {
                        var indices = itemHelper.GetIndices(typeId);
						bool isDroppable = itemHelper.IsDroppable(typeId);
                        // At most the missing count is considered; with 5 required and 3
                        // collected, the first two indices from GetIndices are used.
                        for (int k = 0, count = Math.Min(indices.Count, requiredCount - collectedCount); k < count; k++)
                        {
                            int index = indices[k];
							if(isDroppable)
                            {
								// Droppable goals are not hit themselves; cells in their column
								// are gathered instead.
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
		private void CollectAlternativeTargets()
		{
		    foreach (var boardIndex in board.allIndices)
			{
			    var items = board.GetItemsAt(boardIndex);
                bool wasFound = false;
                foreach (var item in items)
                {
                    if(item.HasComponent(CId.AlternativeHailstormTarget))
                    {
                        _hitableIndices.Add(boardIndex);
                        wasFound = true;
                        break;
                    } 
                }
                // A cell with no alternative target becomes a backup only if the entity in slot 1
                // of that cell is both dissolvable and colored.
                if(!wasFound)
                {
                    Entity itemSlot01 = items[1];
                    if (itemSlot01.HasComponent(CId.Dissolvable) && itemSlot01.HasComponent(CId.ItemColor))
                    {
                        _lowPriorityHitableIndices.Add(boardIndex);
                    }
                }

            }
		}
		private void CollectIndicesForDroppable(int droppableIndex)
		{
			// Scans from the row after the droppable's row up to board.height - 1 in the same
			// column; destructible blockers become preferred targets and other items with
			// hitpoints become backups, each without duplicates.
			var gridX = board.GetGridX(droppableIndex);
			var startGridY = board.GetGridY(droppableIndex) + 1;
			for (int i = startGridY; i < board.height; i++)
			{
				var boardIndex = board.GetIndex(gridX, i);
				var item = board.GetItemAt(LayerId.Items, boardIndex);
			    if (itemHelper.IsDestructableBlocker(boardIndex) && !_hitableIndices.Contains(boardIndex))
				{
				    _hitableIndices.Add(boardIndex); 
				    
				}
                else if (item != null && item.HasComponent(CId.Hitpoints) && !_lowPriorityHitableIndices.Contains(boardIndex))
                {
                    _lowPriorityHitableIndices.Add(boardIndex);
                }
             
			}
		}

        private void HitItems(int hitCount)
        {
            // Preferred targets are shuffled first and backups are appended only after them, so
            // preferred targets are never the ones cut when the list is trimmed.
            _hitableIndices.Shuffle();

            // Use _lowPriorityHitableIndices if too few 
            if (_hitableIndices.Count < hitCount)
            {
                _lowPriorityHitableIndices.Shuffle();
                // Backups that are already preferred targets are dropped so no cell is hit twice.
                _lowPriorityHitableIndices.RemoveAll(_hitableIndices.Contains);
                _hitableIndices.AddRange(_lowPriorityHitableIndices);
            }

            // FALLBACK: If there are still not enough hitable indices, pick any
            if (_hitableIndices.Count < hitCount)
            {
                // Last resort: every cell whose item has hitpoints and is not chosen yet, in
                // random order.
                var hitableItemsWithStrength = new List<int>();
                for(int i = 0; i < board.count; i++)
                {
                    if(board.GetItemAt(LayerId.Items, i).HasComponent(CId.Hitpoints) && !_hitableIndices.Contains(i))
                    {
                        hitableItemsWithStrength.Add(i);
                    }
                }

                hitableItemsWithStrength.Shuffle();

                _hitableIndices.AddRange(hitableItemsWithStrength);
            }

            // Trims to exactly hitCount; 1 preferred target and 5 backups give 6 candidates, and
            // the last 3 are dropped. If the board offers fewer, fewer hits happen.
            if(_hitableIndices.Count > hitCount)
            {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }
            
            for(int i = 0; i < _hitableIndices.Count; i++)
            {
                var target = _hitableIndices[i];
                hitAllLayers.Dispatch(target, false);
                // The loop position staggers the rocket animations.
                PlayAnimation(target, i);
            }
            // Boss damage is read from the skill entry with this ID and applied along with the
            // final target list.
            var bossDMGValue = skillDic.getSkillByID(102).bossDamage;
            hitBoss.Dispatch(this._hitableIndices, bossDMGValue, true);
            this.showCompanionAtPositionSignal.Dispatch(CharacterPosition.middle, 0f, null);
            this.setCompanionCharacterStateSignal.Dispatch(CharacterState.boost_launch, true);

            round.createPossibleMove = true;
        }

        private void PlayAnimation(int targetIndex, int count)
        {
            var screenPosition = (Vector3) board.GetScreenPos(targetIndex);

            var itemEvents = boost.item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var eventParameters = new ItemEvents.Event { id = ItemEventId.Appear };
            // A 0.5 base plus 0.1 per target, so three rockets start at 0.5, 0.6 and 0.7.
            eventParameters.delay = 0.5f + count * 0.1f;
            eventParameters.options.Add("targetPosition", screenPosition);
            eventParameters.options.Add("type", ProjectileType.Rocket);
            itemEvents.events.Add(eventParameters);
        }
    }
}
