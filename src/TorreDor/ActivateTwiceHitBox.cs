/*
 * Fires every armed countdown box on the board and, when none is armed, hands control straight to
 * the next move. Execute scans the item layer and sends each armed box to one of five effects
 * chosen by its type string: a line shot, a one-ring blast, a random-walk snake, random hits, or
 * hits on one obstacle type. The random effects fill the shared target lists in priority order
 * (level objectives, cells under droppables, colored items, then anything with hitpoints), trim
 * them to the skill's count, and hit them. Each effect also damages the boss. HitItem is where
 * later hits count a box down and arm it again.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Object = UnityEngine.Object;
using Alsanor.Utils;

namespace TorreDor
{
    /// <summary>
    /// A StrangeIoC command whose dependencies are injected as properties before Execute runs; the
    /// target lists below are fields, so they keep their contents between helper calls within one
    /// run.
    /// </summary>
    public class ActivateTwiceHitBox : Command
#region Inject

    {
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public DelayMoveItemToSignal delayMoveItemTo { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IEntityCache itemCache { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScore { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ResetItemSignal resetItem { get; set; }

        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public IColors colors { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public PrepareNextMoveSignal prepareNextMove { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public HitItemSignal hitItem { get; set; }

        [Inject]
        public EnterHandleItemsSignal enterHandleItems { get; set; }

        [Inject]
        public ActivateElementBottleHitSignal activateElementBottleHit { get; set; }

        [Inject]
        public InitItemSignal initItem { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        [Inject]
        public IGamePhases gamePhases { get; set; }
        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

        [Inject]
        public ShowLightningBoltEffectSignal showLightningBoltEffectSignal { get; set; }

        #endregion


        private const float DURATION = .8f;
        /// <summary>
        /// High-priority targets for the random skills, filled by the Collect helpers and then
        /// topped up, trimmed and hit by HitItems or HitItemsRandomSame. RemoveStopDestroyingIndex
        /// replaces this list with a new one, so never hold on to the old reference.
        /// </summary>
        private List<int> _hitableIndices=new List<int>();
        /// <summary>
        /// Second-choice targets, such as cells under droppables and colored cells when a wheel
        /// objective is active. They are only used when the high-priority list is shorter than the
        /// hit count.
        /// </summary>
        private List<int> _lowPriorityHitableIndices=new List<int>();
        /// <summary>
        /// Obstacle type mapped to the board indices where it sits, rebuilt by CheckObstacle each
        /// time the same-type skill fires.
        /// </summary>
        private Dictionary<ItemTypeId, List<int>> Obstacles=new Dictionary<ItemTypeId, List<int>>();
        public override void Execute()
        {
            // The indices are copied so the loop works on a list of its own while the effects
            // change board contents.
            List<int> boardIndexs=new List<int>(board.allIndices);
            bool trigger_any = false;
            for (int i=0;i<boardIndexs.Count;i++)
            {
                int boardIndex=boardIndexs[i];
                Entity item = board.GetItemAt(LayerId.Items, boardIndex);
                // Only the item layer is checked, so a box on any other layer is never fired here.
                if(item.HasComponent(CId.TwiceHitBox))
                {
                    TwiceHitBox twiceHitBox = item.GetComponent<TwiceHitBox>(CId.TwiceHitBox);
                    if(twiceHitBox.active==true)
                    {
                        // The box is disarmed before its effect runs, so hits it takes during its
                        // own effect count it down again instead of firing it twice in one pass.
                        twiceHitBox.active=false;
                        // The type strings are matched as they stand; an unknown type fires no
                        // effect but is still removed below and still counts as a trigger.
                        switch(twiceHitBox.type)
                        {
                            case "a":
                                Line(boardIndex,item);
                                break;
                            case "b":
                                Round(boardIndex,item);
                                break;
                            case "e":
                                Snake(boardIndex);
                                break;
                            case "c":
                                Rand(boardIndex,item);
                                break;
                            case "d":
                                RandSame(boardIndex,item);
                                break;
                        }
                        trigger_any = true;
                        // Zero hitpoints plus Dissolvable mark the fired box for removal when the
                        // item-handling phase runs.
                        var damage = item.EnsureComponent<Damage>(CId.Damage);
                        damage.destroy = true;
                        item.EnsureComponent<Hitpoints>(CId.Hitpoints).amount = 0;
                        item.AddComponent(CId.Dissolvable);
                    }
                }
            }
            // When any box fired, the item-handling phase runs to resolve the queued damage and
            // events; otherwise play moves to the next turn at once.
            if (trigger_any)
            {
                enterHandleItems.Dispatch();
            }
            else
            {
                prepareNextMove.Dispatch();
            }
        }

        /// <summary>
        /// Same-type strike: targets one obstacle type, then enters the boost-animation phase so
        /// the lightning effect can play.
        /// </summary>
        public void RandSame(int index,Entity item)
        {

            ProcessBoostSame(item);
            gamePhases.Enter(PhaseType.RenderBoostAnimation);



        }
        /// <summary>
        /// Random-walk snake that eats up to a random number of adjacent eatable tiles, records the
        /// path for the snake entity's animation, and delays each eaten tile's events until the
        /// snake reaches it.
        /// </summary>
        public void Snake(int index)
        {
            int originIndex = index;
            // Only cover and field are hit at the start cell, not the item layer, so the box
            // itself is not counted down by its own snake.
            HitLayer(LayerId.Covers, index, true);
            HitLayer(LayerId.Fields, index, true);
            List<MoveStep> path = new List<MoveStep>();
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            // Unity's integer Random.Range excludes its upper bound, so with param_1 = 4 the snake
            // tries 4, 5 or 6 steps.
            int distance = UnityEngine.Random.Range(skill.param_1,skill.param_1 + 3);

            // The first path step is the start cell at time zero with no direction, so the
            // animation begins on the box.
            path.Add(
                new MoveStep
                {
                    targetPosition = board.GetScreenPos(index),
                    targetTime = 0,
                    direction = BoardNeighbors.NONE
                });
            List<int> indexs = new List<int>();
            indexs.Add(index);
            for (int i = 0; i < distance; i++)
            {
                // Neighbors are dropped if they are not eatable, stop destruction, are held by a
                // constraining cover, or lie across a blocked edge from the current cell.
                List<int> neighbors = new List<int>(board.GetNeighborIndices(index));
                for (int j = neighbors.Count - 1; j >= 0; j--)
                {
                    if (!board.GetItemAt(LayerId.Items, neighbors[j]).HasComponent(CId.Eatable)
                    || itemHelper.IsStopDestroying(neighbors[j])
                    || itemHelper.IsCoverConstrain(neighbors[j])
                    || board.HaveBlockEdge(index, neighbors[j])
                    )
                    {
                        neighbors.RemoveAt(j);
                    }
                }
                // When no valid neighbor is left, the walk ends early and the path holds only the
                // steps taken so far.
                if (neighbors.Count == 0)
                {
                    break;
                }
                int countIndex = Alsanor.Utils.SeededRandom.NextInt(neighbors.Count);
                int boardIndex = neighbors[countIndex];
                // A visited cell is removed and the pick repeated, so the snake never re-enters a
                // cell on its path, including the start. If every candidate was visited, the check
                // below ends the walk.
                while (indexs.Contains(boardIndex))
                {
                    neighbors.Remove(boardIndex);
                    if (neighbors.Count <= 0)
                    {
                        break;
                    }
                    countIndex = Alsanor.Utils.SeededRandom.NextInt(neighbors.Count);
                    boardIndex = neighbors[countIndex];
                }
                if (indexs.Contains(boardIndex))
                {
                    break;
                }
                Vector2 screenPos = board.GetScreenPos(boardIndex);
                // Arrival time grows with the step number; with snakeStepDelay = 0.1 the third
                // step is reached at 0.3 s, and that is the delay given to that cell's events.
                float targetTime = (i + 1) * settings.snakeStepDelay;
                int direction = board.GetDirection(index, boardIndex);

                path.Add(
                    new MoveStep
                    {
                        targetPosition = screenPos,
                        targetTime = targetTime,
                        direction = direction
                    }
                    );
                // The head moves to the chosen cell before the next step, so the next neighbor
                // search and the next direction are measured from here.
                index = boardIndex;
                indexs.Add(boardIndex);
                EatItem(index, targetTime);
            }
            // The snake entity is created at the start cell with the full path; the visited list
            // is no longer needed at this point.
            indexs.Clear();
            CreateSnakeItem(originIndex, path);
            EnterHandleItemsPhase();
        }
        /// <summary>
        /// Random strike: picks targets that favour objectives, hits them, then enters the
        /// boost-animation phase.
        /// </summary>
        public void Rand(int index, Entity item)
        {


            ProcessBoost(item);
            gamePhases.Enter(PhaseType.RenderBoostAnimation);
        }
        /// <summary>
        /// Blasts the ring around the box and the box's own cell, except where a shooting-blocking
        /// item in the first ring shields the cells behind it.
        /// </summary>
        public void Round(int index, Entity item)
        {

            // Each inner list holds one ring of neighbor indices; only ring 0 is checked for
            // blockers.
            IList<IList<int>> neighborRadius=board.GetNeighborIndicesInRadius(index,1);
            HashSet<int> filterIndices=new HashSet<int>();
            List<int> affectedIndices = new List<int>();
            for (int i=0,l1=neighborRadius.Count;i<l1;i++)
            {
                IList<int> indices=neighborRadius[i];
                for (int n = 0,l2 = indices.Count; n < l2; n++)
                {
                    int neighbor = indices[n];

                    if (board.GetItemAt(LayerId.Items,neighbor).HasComponent(CId.BlockShootingAndExplosions))
                    {
                        // For a blocker in the first ring, the cell straight behind it and the
                        // cells in the two adjacent hex directions are filtered out. For direction
                        // 0 these are directions 0, 5 and 1; the +6 keeps the left turn in range
                        // 0–5.
                        if(i==0)
                        {
                            int directionIndex = board.GetDirection(index, neighbor);
                            int directionIndexLeft= (directionIndex - 1 + 6) % 6;
                            int directionIndexRight = (directionIndex + 1) % 6;
                            filterIndices.Add(board.GetNeighborIndex(neighbor, directionIndex));
                            filterIndices.Add(board.GetNeighborIndex(neighbor, directionIndexLeft));
                            filterIndices.Add(board.GetNeighborIndex(neighbor, directionIndexRight));
                        }
                    }
                   
                    // The filter only removes cells not yet handled, so a shielded cell earlier in
                    // the list is still hit. The blocker itself is hit unless an earlier blocker
                    // shielded it.
                    if (!filterIndices.Contains(neighbor))
                    {
                        HitCollateralAllLayers(neighbor, true);
                        affectedIndices.Add(neighbor);
                    }
                   
                }
            }

            // Items stacked on the box's own cell are hit without destroy semantics, and the box
            // is skipped so it does not count itself down.
            IList<Entity> otherItems = CollectHittableItems(index, false);
            for (int i = 0; i < otherItems.Count; i++)
            {
                Entity otherItem = otherItems[i];
                if (!otherItem.HasComponent(CId.TwiceHitBox))
                {
                    HitCollateral(otherItem, true);
                }
            }
            
            // Boss damage equals the number of ring cells that were hit.
            hitBoss.Dispatch(affectedIndices, affectedIndices.Count, true);

            // The zero-delay Activated event starts the box's blast animation right away.
            var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var activatedEvent = new ItemEvents.Event { id = ItemEventId.Activated };
            activatedEvent.delay = .0f;
            itemEvent.events.Add(activatedEvent);
        }
        /// <summary>
        /// Shoots a line through the box along direction 0 and its opposite, hits every collected
        /// cell, and damages the boss by the number of cells hit.
        /// </summary>
        public void Line(int index, Entity item)
        {
            Dictionary<int, int> affectedIndices = new Dictionary<int, int>();
            // The dictionary's keys are the board indices reached; the forward collection may stop
            // at blockers depending on the flag, here false.
            CollectIndices(index, 0, affectedIndices, false);
            var boardIndices = new List<int>(affectedIndices.Keys);
            hitBoss.Dispatch(boardIndices, boardIndices.Count, true);
            Shoot(index, boardIndices);

            var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var activatedEvent = new ItemEvents.Event { id = ItemEventId.Activated };
            // The event tells the view which direction was fired and which directions are blocked,
            // so the beam is drawn to match the hit cells.
            activatedEvent.options["directions"] = new int[1] { 0 };
            activatedEvent.delay = .0f;
            AddExcludeDirs(activatedEvent, index, 0);
            itemEvent.events.Add(activatedEvent);
        }





       /// <summary>
       /// Builds the random-strike target list in priority order: color objectives, type
       /// objectives, cells under treasure boxes, then removes untouchable cells before HitItems
       /// trims and hits.
       /// </summary>
       protected void ProcessBoost(Entity item)
        {
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();
            IDictionary<ColorId, int> objectiveColors = objectives.colors;
            IDictionary<ItemTypeId, int> objectiveTypes = objectives.types;
            // Objective collection only runs when the level tracks that kind of objective, so
            // levels without objectives fall through to the generic fill in HitItems.
            if (objectiveColors.Count > 0)
            {
                CollectIndicesForColorObjectives(objectiveColors);
            }
            if (objectiveTypes.Count > 0)
            {
                CollectIndicesForTypesObjectives(objectiveTypes);
            }

            CollectTreasureDropingItem();
            RemoveStopDestroyingIndex();
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int count = skill.param_1;
            HitItems(count);
            // The lightning effect is always sent Color0 together with the final trimmed target
            // list.
            ColorId color = ColorId.Color0;
            showLightningBoltEffectSignal.Dispatch(ItemEventId.Activated, item, _hitableIndices, color);
        }


        /// <summary>
        /// Rebuilds the obstacle map from scratch: old lists are emptied, ten obstacle types are
        /// registered with empty lists, the board fills them, and stop-destroying cells are
        /// removed.
        /// </summary>
        private void CheckObstacle()
        {
            foreach (var value in Obstacles.Values)
            {
                if (value != null)
                {
                    value.Clear();
                }
            }
            Obstacles.Clear();
            Obstacles.Add(ItemTypeId.Dirt, new List<int>());
            Obstacles.Add(ItemTypeId.Layered, new List<int>());
            Obstacles.Add(ItemTypeId.Viral, new List<int>());
            Obstacles.Add(ItemTypeId.Ican, new List<int>());
            Obstacles.Add(ItemTypeId.Key, new List<int>());
            Obstacles.Add(ItemTypeId.Climber, new List<int>());
            Obstacles.Add(ItemTypeId.BackgroundField, new List<int>());
            Obstacles.Add(ItemTypeId.Creator, new List<int>());
            Obstacles.Add(ItemTypeId.Caged, new List<int>());
            Obstacles.Add(ItemTypeId.Tape, new List<int>());
            // The board is expected to fill each registered list with the indices of that type;
            // only the types added above are looked up.
            board.FindIndicesByTypes(Obstacles);
            CheckStopDestroyObstacles();
        }

        /// <summary>
        /// Same-type strike: chooses one obstacle type and hits up to param_1 of its cells. It
        /// falls back to the objective-driven picks when too few such obstacles exist.
        /// </summary>
        protected void ProcessBoostSame(Entity item)
        {
            _hitableIndices.Clear();
            _lowPriorityHitableIndices.Clear();
            CheckObstacle();
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int count = skill.param_1;
            int maxObstacles = 0;
            List<int> maxObstacleIndexs = new List<int>();
            // The scan stops at the first type, in the dictionary's enumeration order, that has at
            // least count cells. Until then it remembers the largest type seen. With count 5 and
            // lists of 2, 7 and 9 cells, the 7-cell type is chosen and the 9-cell one is never
            // reached.
            foreach (var pair in Obstacles)
            {
                if(maxObstacles<pair.Value.Count)
                {
                    maxObstacles = pair.Value.Count;
                    maxObstacleIndexs = pair.Value;
                }
                if (pair.Value.Count >= count)
                {
                    // AddRange copies the indices, so clearing Obstacles on a later run does not
                    // change this run's targets.
                    _hitableIndices.AddRange(pair.Value);
                    break;
                }
            }


            // No type reached the count, so the largest type seen before the scan ended is used,
            // which may be empty.
            if (_hitableIndices.Count <= 0)
            {
                _hitableIndices.AddRange(maxObstacleIndexs);
            }
            // With three or fewer obstacle targets, objective targets are appended to them and the
            // full priority fill runs. Larger groups are only shuffled and trimmed.
            if (_hitableIndices.Count <= 3)
            {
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

                CollectTreasureDropingItem();
                RemoveStopDestroyingIndex();
                HitItems(count);


            }
            else
            {
                HitItemsRandomSame(count);
            }


            ColorId color = ColorId.Color0;
            showLightningBoltEffectSignal.Dispatch(ItemEventId.Activated, item, _hitableIndices, color);
        }

        /// <summary>
        /// Tops up the target list from lower-priority pools until hitCount is reached, trims it,
        /// hits every remaining cell on all layers, and damages the boss with the skill's boss
        /// damage.
        /// </summary>
        private void HitItems(int hitCount)
        {
            // Shuffling before each top-up keeps higher-priority targets at the front, so trimming
            // removes extras randomly from the last pool added.
            _hitableIndices.Shuffle();
            if (_hitableIndices.Count < hitCount)
            {
                _lowPriorityHitableIndices.Shuffle();
                _lowPriorityHitableIndices.RemoveAll(_hitableIndices.Contains);
                _hitableIndices.AddRange(_lowPriorityHitableIndices);
            }
            if (_hitableIndices.Count < hitCount)
            {
                List<int> normalIndices = CollectIndicesForColor();
                normalIndices.RemoveAll(_hitableIndices.Contains);
                normalIndices.Shuffle();
                _hitableIndices.AddRange(normalIndices);
            }
            if (_hitableIndices.Count < hitCount)
            {
                // The last pool is every cell whose item has hitpoints, excluding cells already
                // chosen.
                List<int> allIndices = new List<int>();
                for (int i = 0; i < board.count; i++)
                {
                    if (board.GetItemAt(LayerId.Items, i).HasComponent(CId.Hitpoints))
                    {
                        if (!_hitableIndices.Contains(i))
                        {
                            allIndices.Add(i);
                        }
                    }
                }
                allIndices.Shuffle();
                _hitableIndices.AddRange(allIndices);
            }
            // Example: hitCount 4 and six targets after filling; the last two are removed.
            if (_hitableIndices.Count > hitCount)
            {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }
            // Sorting by index makes the hit dispatch order follow board order, not the shuffle
            // order.
            _hitableIndices.Sort();
            for (int i = 0; i < _hitableIndices.Count; i++)
            {
                int boardIndex = _hitableIndices[i];
                hitAllLayers.Dispatch(boardIndex, true);
            }
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            hitBoss.Dispatch(_hitableIndices, skill.bossDamage, true);
            return;
        }

        /// <summary>
        /// Same-type hit: the list already holds only one obstacle type, so it is shuffled and
        /// trimmed to hitCount, with no top-up.
        /// </summary>
        private void HitItemsRandomSame(int hitCount)
        {
            _hitableIndices.Shuffle();
            if (_hitableIndices.Count > hitCount)
            {
                _hitableIndices.RemoveRange(hitCount, _hitableIndices.Count - hitCount);
            }
            _hitableIndices.Sort();
            for (int i = 0; i < _hitableIndices.Count; i++)
            {
                int boardIndex = _hitableIndices[i];
                hitAllLayers.Dispatch(boardIndex, true);
            }
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            hitBoss.Dispatch(_hitableIndices, skill.bossDamage, true);
            return;
        }



       /// <summary>
       /// Every cell whose item layer holds a colored item, in board order.
       /// </summary>
       private List<int> CollectIndicesForColor()
        {
            List<int> normalIndices = new List<int>();
            for (int i = 0; i < board.count; i++)
            {
                if (board.GetItemAt(LayerId.Items, i).HasComponent(CId.ItemColor))
                {
                    normalIndices.Add(i);
                }
            }

            return normalIndices;
        }


        /// <summary>
        /// Adds up to the remaining number of cells for each color objective: remaining = condition
        /// amount minus objectiveColors[color]. With amount 20 and 15 recorded, 5 remain; if only 3
        /// cells of that color exist, all 3 are added.
        /// </summary>
        private void CollectIndicesForColorObjectives(IDictionary<ColorId, int> objectiveColors)
        {
            Dictionary<ColorId, IList<int>> boardColorMap = new Dictionary<ColorId, IList<int>>();
            for (int i = 0; i < board.count; i++)
            {
                Entity item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.ItemColor))
                {
                    ColorId color = item.GetComponent<ItemColor>(CId.ItemColor).id;
                    IList<int> colorIndices;
                    // Groups board indices by item color so each objective color can be looked up
                    // once.
                    if (!boardColorMap.TryGetValue(color, out colorIndices))
                    {
                        colorIndices = boardColorMap[color] = new List<int>();
                    }
                    colorIndices.Add(i);
                }
            }
            var levelColorWinningConditions = level.colorWinningConditions;
            for (int i = 0, n = levelColorWinningConditions.Count; i < n; i++)
            {
                var winningCondition = levelColorWinningConditions[i];
                var colors = winningCondition.colors;
                for (int j = 0, m = colors.Count; j < m; j++)
                {
                    var color = colors[j];
                    IList<int> colorIndices;
                    if (boardColorMap.TryGetValue(color, out colorIndices))
                    {
                        // Shuffling before taking the first k picks a random subset of that color.
                        colorIndices.Shuffle();
                        int numObjectivesLeft = winningCondition.amount - objectiveColors[color];
                        var numItemsToDestroy = Math.Min(colorIndices.Count, numObjectivesLeft);
                        for (int k = 0; k < numItemsToDestroy; k++)
                        {
                            var boardIndex = colorIndices[k];
                            if (!_hitableIndices.Contains(boardIndex))
                                _hitableIndices.Add(boardIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each type objective not yet met, adds up to the remaining number of related targets:
        /// the locked objective's keys, cells under a droppable, or the objective cell itself.
        /// </summary>
        private void CollectIndicesForTypesObjectives(IDictionary<ItemTypeId, int> types)
        {
            foreach (var condition in level.typeWinningConditions)
            {
                ItemTypeId id = condition.Key;
                // The target includes the round's extra requirement; with condition 10 and extra 2
                // the target is 12. TryGetValue leaves the current count at 0 when the type is
                // missing.
                int typeLevelObjective = condition.Value + round.GetExtraWinningCondition(id);
                int typeObjectivesLeft = 0;
                types.TryGetValue(id, out typeObjectivesLeft);
                if (typeObjectivesLeft < typeLevelObjective)
                {
                    // Wheel objectives use alternative targets, not wheel cells, which
                    // RemoveStopDestroyingIndex also filters out.
                    if (id == ItemTypeId.Wheel)
                    {
                        CollectAlternativeTargets();
                    }
                    else
                    {
                        List<int> objectiveIndices = itemHelper.GetIndices(id);
                        bool droppable = itemHelper.IsDroppable(id);
                        for (int i = 0,
                            n = Math.Min(objectiveIndices.Count, typeLevelObjective - typeObjectivesLeft); i < n; i++)
                        {
                            var boardIndex = objectiveIndices[i];

                            // A locked cover means the objective cannot be hit directly, so every
                            // key item on the board is added instead.
                            if (board.GetItemAt(LayerId.Covers, boardIndex).HasComponent(CId.Lock))
                            {
                                List<int> keyInds =
                                    board.FindItemIndicesWithComponent(LayerId.Items, CId.Key);
                                for (int j = 0; j < keyInds.Count; j++)
                                {
                                    if (!_hitableIndices.Contains(keyInds[j]))
                                    {
                                        _hitableIndices.Add(keyInds[j]);
                                    }
                                }
                            }
                            else if (droppable)
                            {
                                // For droppable objectives, the cells below are cleared instead of
                                // the objective itself.
                                CollectIndicesForDroppable(boardIndex);
                            }
                            else if (!_hitableIndices.Contains(boardIndex))
                            {
                                _hitableIndices.Add(boardIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds cells holding an alternative hailstorm target on any layer as high priority.
        /// Otherwise, if the entity at position 1 of the cell's layer list is dissolvable and
        /// colored, the cell is added as low priority.
        /// </summary>
        private void CollectAlternativeTargets()
        {
            foreach (var idx in board.allIndices)
            {
                IList<Entity> items = board.GetItemsAt(idx);
                bool direct = false;
                foreach (Entity item in items)
                {
                    if (item.HasComponent(CId.AlternativeHailstormTarget))
                    {
                        _hitableIndices.Add(idx);
                        direct = true;
                        break;
                    }
                }

                if (!direct)
                {
                    var item = items[1];
                    if (item.HasComponent(CId.Dissolvable) && item.HasComponent(CId.ItemColor))
                    {
                        _lowPriorityHitableIndices.Add(idx);
                    }
                }
            }
        }

        /// <summary>
        /// For each treasure box on the item layer, queues the cells below it in its column so it
        /// can drop.
        /// </summary>
        private void CollectTreasureDropingItem()
        {
            List<int> treBoxIndices = board.FindItemIndicesWithComponent(LayerId.Items, CId.TreasrureBoxID);
            for (int i = 0; i < treBoxIndices.Count; i++)
            {
                CollectIndicesForDroppable(treBoxIndices[i]);
            }
        }

        /// <summary>
        /// Removes from every obstacle list the cells where destruction is stopped. These are
        /// collected first and removed afterwards, so the list is not changed while it is being
        /// read.
        /// </summary>
        private void CheckStopDestroyObstacles()
        {
            foreach (List<int> indexs in Obstacles.Values)
            {
                    {
                    int boardIndex = 0;
                    List<int> temp=new List<int>();
                    for (int i = 0; i < indexs.Count; i++)
                    {
                        boardIndex = indexs[i];
                        if (itemHelper.IsStopDestroying(boardIndex))
                        {
                             temp.Add(boardIndex);
                        }
                    }
                    for(int i=0;i<temp.Count;i++)
                    {
                        if(indexs.Contains(temp[i]))
                        {
                            indexs.Remove(temp[i]);
                        }
                    }
                }
                }
            }
            

        /// <summary>
        /// Rebuilds both target lists without cells where destruction is stopped or whose item has
        /// a Wheel component. Order is kept, and the fields are pointed at the new lists.
        /// </summary>
        private void RemoveStopDestroyingIndex()
        {
            List<int> newHitableIndice = new List<int>();
            List<int> newLowPriorityHitableIndices = new List<int>();
            int boardIndex = 0;
            for (int i = 0; _hitableIndices != null && i < _hitableIndices.Count; i++)
            {
                boardIndex = _hitableIndices[i];
                if (!itemHelper.IsStopDestroying(boardIndex) && !board.GetItemAt(LayerId.Items, boardIndex).HasComponent(CId.Wheel))
                {
                    newHitableIndice.Add(boardIndex);
                }
            }
            for (int i = 0; _lowPriorityHitableIndices != null && i < _lowPriorityHitableIndices.Count; i++)
            {
                boardIndex = _lowPriorityHitableIndices[i];
                if (!itemHelper.IsStopDestroying(boardIndex) && !board.GetItemAt(LayerId.Items, boardIndex).HasComponent(CId.Wheel))
                {
                    newLowPriorityHitableIndices.Add(boardIndex);
                }
            }
            _hitableIndices = newHitableIndice;
            _lowPriorityHitableIndices = newLowPriorityHitableIndices;
        }

        /// <summary>
        /// Walks the column below the given cell, from grid y + 1 up to height − 1. Destructible
        /// blockers become high priority. Other items with hitpoints that cannot explode become low
        /// priority. Each list skips indices it already holds.
        /// </summary>
        private void CollectIndicesForDroppable(int droppableIndex)
        {
            int boardx = board.GetGridX(droppableIndex);
            for (int j = board.GetGridY(droppableIndex) + 1; j < board.height; j++)
            {
                int targetIndex = board.GetIndex(boardx, j);
                Entity tempItem = board.GetItemAt(LayerId.Items, targetIndex);
                if (itemHelper.IsDestructableBlocker(targetIndex) && !_hitableIndices.Contains(targetIndex))
                {
                    _hitableIndices.Add(targetIndex);
                }
                else if (tempItem != null && tempItem.HasComponent(CId.Hitpoints)
                         && !_lowPriorityHitableIndices.Contains(targetIndex) &&
                         !tempItem.HasComponent(CId.CanExploding))
                {
                    _lowPriorityHitableIndices.Add(targetIndex);
                }
            }
        }

        /// <summary>
        /// Stores the blocked directions for a fired direction in the event options, under a key
        /// chosen by offset 0, −1 or 1. Any other offset leaves the event unchanged.
        /// </summary>
        protected void AddExcludeDirs(ItemEvents.Event itemEvent, int index, int direction, int offset = 0)
        {
            List<int> excludeDirs = new List<int>();

            board.AddBlockDirs(index, direction, excludeDirs);

            if (offset == 0)
            {
                itemEvent.options["ex_direction"] = excludeDirs;
            }
            else if (offset == -1)
            {
                itemEvent.options["ex_direction_m_1"] = excludeDirs;
            }
            else if (offset == 1)
            {
                itemEvent.options["ex_direction_p_1"] = excludeDirs;
            }
        }


        /// <summary>
        /// Creates the snake as a new item of type "n" at the start cell, marked for recycling. Its
        /// Activated event carries the path, so the view can animate it along the recorded steps.
        /// </summary>
        private void CreateSnakeItem(int index, List<MoveStep> path)
        {
            Entity linewormItem = entityCache.CreateEntity();

            initItem.Dispatch(linewormItem, "n", index, new InitItemOptionsVO() { initFromLevelData = false });
            linewormItem.AddComponent(CId.Recycle);
            ItemEvents itemEvents = linewormItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event activatedEvent = new ItemEvents.Event { id = ItemEventId.Activated };
            activatedEvent.options["path"] = path;
            itemEvents.events.Add(activatedEvent);
        }

        protected virtual void EnterHandleItemsPhase()
        {
            enterHandleItems.Dispatch();
        }

        /// <summary>
        /// Hits each line cell. The start cell only hits the items stacked with the box and never
        /// the box itself, while the other cells get a full destroying hit.
        /// </summary>
        protected void Shoot(int index, IList<int> affectedIndices)
        {
            for (int n = 0; n < affectedIndices.Count; n++)
            {
                int boardIndex = affectedIndices[n];
                if (boardIndex == index)
                {
                    IList<Entity> items = CollectHittableItems(index, false);
                    for (int i = 0; i < items.Count; i++)
                    {
                        Entity item = items[i];
                        if (!item.HasComponent(CId.TwiceHitBox))
                        {
                            HitCollateral(item, true);
                        }
                    }
                }
                else
                {
                    HitCollateralAllLayers(boardIndex, true);
                }
            }
        }


        /// <summary>
        /// Collects forward with the caller's blocking flag and backward with blocking off, so the
        /// line always extends both ways from the start.
        /// </summary>
        protected void CollectIndices(int start, int direction, Dictionary<int, int> indices,
            bool startItemCanBlockForwardCollection = false)
        {
            board.CollectInDirectionWithoutBlock(start, direction, indices, startItemCanBlockForwardCollection);
            int opposite = BoardNeighbors.OPPOSITE_OF(direction);
            board.CollectInDirectionWithoutBlock(start, opposite, indices, false);
        }
        /// <summary>
        /// Hits every reachable entity at a cell. Items that spawn other items are hit without the
        /// destroy flag even when destroy is true.
        /// </summary>
        public void HitCollateralAllLayers(int index, bool destroy)
        {
            IList<Entity> hittableItems = CollectHittableItems(index, destroy);

            for (int i = 0; i < hittableItems.Count; i++)
            {
                Entity hittableItem = hittableItems[i];
                if (hittableItem.HasComponent(CId.SpawnItem))
                {
                    HitCollateral(hittableItem, false);
                }
                else
                {
                    HitCollateral(hittableItem, destroy);
                }
            }
        }

        /// <summary>
        /// Walks the cell's layers from last to first. In destroy mode a DestroyStopping item
        /// cancels the whole hit, returning an empty list, while DestroyStoppingLowerLayer keeps
        /// itself but shields the layers under it. Otherwise a HitStopping item is kept and shields
        /// what lies under it; HitStopping is not checked in destroy mode.
        /// </summary>
        private IList<Entity> CollectHittableItems(int index, bool destroy)
        {
            List<Entity> hittableItems = new List<Entity>();

            IList<Entity> items = board.GetItemsAt(index);

            for (int i = items.Count - 1; i >= 0; i--)
            {
                Entity item = items[i];

                hittableItems.Add(item);

                if (destroy)
                {
                    if (item.HasComponent(CId.DestroyStopping))
                    {
                        hittableItems.Clear();
                        break;
                    }
                    else if (item.HasComponent(CId.DestroyStoppingLowerLayer))
                    {
                        break;
                    }
                    continue;
                }

                if (item.HasComponent(CId.HitStopping))
                {
                    break;
                }
            }
            return hittableItems;
        }



        /// <summary>
        /// Items with collateral delay are triggered, with their base delay, instead of hit
        /// directly, and their auto-merging is prevented.
        /// </summary>
        protected void HitCollateral(Entity item, bool destroy)
        {
            if (item.HasComponent(CId.CollateralDelay))
            {
                var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var triggeredEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
                triggeredEvent.AddBaseDelay(item);
                itemEvent.events.Add(triggeredEvent);
                item.EnsureComponent(CId.Triggered);
                item.PreventComponent(CId.AutoMerging);
            }
            else
            {
                Hit(item, destroy);
            }
        }



        protected void Hit(Entity item, bool destroy)
        {
            HitItem(item, destroy);
        }




        /// <summary>
        /// Applies one hit: activate-once items are activated, or items with hitpoints get damage,
        /// and the special reactions below are applied. Countdown boxes are counted down here, and
        /// an armed box is fired by the next Execute.
        /// </summary>
        public void HitItem(Entity item, bool destroy)
        {
            // An activate-once item fires only if it is still pending and not yet activated; this
            // consumes the pending flag, so later hits skip this branch.
            if (item.HasComponent(CId.ActivateOnceOnHit)
                && item.HasComponent(CId.ToActivateOnceOnHit)
                && !item.HasComponent(CId.Activated))
            {
                var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var activatedEvent = new ItemEvents.Event { id = ItemEventId.Activated };
                itemEvent.events.Add(activatedEvent);
                item.RemoveComponent(CId.ToActivateOnceOnHit);
                var activated = item.EnsureComponent<Activated>(CId.Activated);
                if (item.HasComponent(CId.CountDownRainbow))
                {
                    activated.color = item.GetComponent<CountDownRainbow>(CId.CountDownRainbow).color;
                }
                item.GetComponent<ItemType>(CId.ItemType);
            }
            else if (item.HasComponent(CId.Hitpoints))
            {
                var damage = item.EnsureComponent<Damage>(CId.Damage);
                // The destroy flag is ORed in, so a later non-destroying hit in the same pass
                // never clears an earlier destroying one.
                damage.destroy |= destroy;
            }

            // some items are only triggered but are not hittable (e.g. the cannon)
            if (item.HasComponent(CId.TriggerWhenHit))
            {
                var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var triggeredEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
                triggeredEvent.AddBaseDelay(item);
                itemEvent.events.Add(triggeredEvent);
                item.EnsureComponent(CId.Triggered);
            }





            if (item.HasComponent(CId.ItemType) &&
                item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.IceCream)
            {
                // The event carries the ice cream's hitpoints minus one, its value after this hit.
                int hp = item.GetComponent<Hitpoints>(CId.Hitpoints).amount - 1;
                var options = new Dictionary<string, object>();

                options.Add("icecream", hp);

                var activatedEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                activatedEvent.events.Add(new ItemEvents.Event { id = ItemEventId.IceCream, options = options });
            }

            if (item.HasComponent(CId.ElementBottle))
            {
                ElementBottleComponent temElementBottle =
                    item.GetComponent<ElementBottleComponent>(CId.ElementBottle);
                // A bottle counts hits until it is active. With originHits 3, hits 1 and 2 send
                // hit events, and hit 3 sends one and activates it. A count beyond originHits only
                // activates it.
                if (!temElementBottle.active)
                {
                    temElementBottle.currentHits = temElementBottle.currentHits + 1;
                    activateElementBottleHit.Dispatch();
                    if (temElementBottle.currentHits <= temElementBottle.originHits)
                    {
                        var options = new Dictionary<string, object>();
                        options.Add("element_bottle", temElementBottle);
                        var activatedEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                        activatedEvent.events.Add(new ItemEvents.Event
                        {
                            id = ItemEventId.ElementBottleHit,
                            options = options
                        });
                        if (temElementBottle.currentHits == temElementBottle.originHits)
                        {
                            temElementBottle.active = true;
                        }
                    }
                    else
                    {
                        temElementBottle.active = true;
                    }
                }
            }

            if (item.HasComponent(CId.CountDownAddMoves))
            {
                var temCountDownAddMoves = item.GetComponent<CountDownAddMoves>(CId.CountDownAddMoves);
                temCountDownAddMoves.active=true;
            }
            if (item.HasComponent(CId.TwiceHitBox))
            {
                var twiceHitBox = item.GetComponent<TwiceHitBox>(CId.TwiceHitBox);

                // Each hit lowers the count and sends the new value in a CountDown event; the
                // options are filled after Add, and the list holds the same event object.
                twiceHitBox.count--;
                var temItemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var temEvent = new ItemEvents.Event { id = ItemEventId.CountDown };
                temItemEvents.events.Add(temEvent);
                temEvent.options["count_down"] = twiceHitBox.count;

                // At zero or below the box is armed; Execute fires it and clears active.
                if (twiceHitBox.count <= 0)
                {
                    twiceHitBox.active = true;

                }
            }
        }

        /// <summary>
        /// Eats one snake cell: the item stops being eatable, every layer's events wait until the
        /// snake's arrival time, and the cell is then hit on cover, item and field layers, or
        /// triggered when the item has collateral delay.
        /// </summary>
        private void EatItem(int boardIndex, float targetTime)
        {
            Entity item = board.GetItemAt(LayerId.Items, boardIndex);
            // Removing Eatable also keeps later snake steps from choosing this cell again.
            item.RemoveComponent(CId.Eatable);

            IList<Entity> items = board.GetItemsAt(boardIndex);
            foreach (Entity it in items)
            {
                it.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay = targetTime;
            }

            if (item.HasComponent(CId.CollateralDelay))
            {
                var itemEvent = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var triggeredEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
                triggeredEvent.AddBaseDelay(item);
                itemEvent.events.Add(triggeredEvent);
                item.EnsureComponent(CId.Triggered);
                item.PreventComponent(CId.AutoMerging);
            }
            else
            {
                HitLayer(LayerId.Covers, boardIndex, true);
                HitLayer(LayerId.Items, boardIndex, true);
                HitLayer(LayerId.Fields, boardIndex, true);
            }
        }

        /// <summary>
        /// Sends the hit for a single layer's entity through the hit-item signal, not through
        /// HitItem.
        /// </summary>
        private void HitLayer(LayerId layer, int boardIndex, bool destroy)
        {
            Entity item = board.GetItemAt(layer, boardIndex);
            hitItem.Dispatch(item, destroy);
        }
    }
}
