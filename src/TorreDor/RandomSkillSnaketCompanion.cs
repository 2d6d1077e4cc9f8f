/*
 * Sends a snake along a random path from the activated cell, eating each cell it passes. Execute
 * rejects a start cell that is not Eatable, is stop-destroying or is cover-constrained. Otherwise
 * it draws a length from weighted percentages and walks that many steps to random unvisited
 * eatable neighbors, recording screen positions and times. Each visited cell is eaten through
 * EatItem at its step time, and the path is handed to a new snake entity through an Activated
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Entitas;
using Alsanor.Utils;



namespace TorreDor
{
    public class RandomSkillSnaketCompanion : ActivateCompanion
    {
        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public InitItemSignal initItem { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public HitItemSignal hitItem { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }
        

        public override void Execute()
        {
            if (!board.GetItemAt(LayerId.Items, activatedIndex).HasComponent(CId.Eatable) ||
               itemHelper.IsStopDestroying(activatedIndex) || itemHelper.IsCoverConstrain(activatedIndex))
            {
                return;
            }

            skillType = CompanionTypeId.S_Christmas_Snake;

            int previousBoardIndex = activatedIndex;
            //随机生成长度
            List<MoveStep> path = new List<MoveStep>();
            ISkill skill = skillDic.getSkillByID(companion.skillID);
            int startLength = skill.param_1;
            int endLength = skill.param_2;
            int snakeLength = 0;
            string[] probabilityLength = skill.param_3.Split(',');

            // param_3 is a comma list of percentage weights for lengths startLength, startLength +
            // 1 and onward, and a roll from 1 to 100 is walked through it by subtraction. Example
            // with "50,30,20" and a roll of 65: 65 exceeds 50, leaving 15, which fits in 30, so
            // the length is startLength + 1. If the weights sum to less than the roll, snakeLength
            // stays 0 and only the start cell is eaten.
            int ranNum = UnityEngine.Random.Range(1, 101);
            for (int i = 0; i < probabilityLength.Length; i++)
            {
                int value = probabilityLength[i].ToInt();

                if (ranNum <= value)
                {
                    snakeLength = startLength + i;

                    break;
                }
                else
                {
                    ranNum = ranNum - probabilityLength[i].ToInt();
                }
            }
            int snakeLengthByRotio = snakeLength;

            // The start cell is eaten at time 0 and becomes the first step, with no direction.
            EatItem(previousBoardIndex);
            path.Add(new MoveStep
            {
                targetPosition = board.GetScreenPos(previousBoardIndex),
                targetTime = 0,
                direction = BoardNeighbors.NONE
            });

            List<int> pathMoveIndexlist = new List<int>();
            

            pathMoveIndexlist.Add(previousBoardIndex);

            for (int i = 0; i < snakeLengthByRotio; i++)
            {
                // Keeps only neighbors that are still Eatable and free of stop-destroying and
                // cover constraints. The scan runs backwards so that RemoveAt skips no entry.
                // Cells eaten earlier have lost Eatable and drop out here.
                List<int> indices = new List<int>(board.GetNeighborIndices(previousBoardIndex));
                for (int j = indices.Count - 1; j >= 0; j--)
                {
                    if (!board.GetItemAt(LayerId.Items, indices[j]).HasComponent(CId.Eatable) ||
                         itemHelper.IsStopDestroying(indices[j]) || itemHelper.IsCoverConstrain(indices[j]))
                    {
                        indices.RemoveAt(j);
                    }
                }
                // A dead end stops the walk early, so the path can be shorter than the drawn
                // length.
                if (indices.Count == 0)
                {
                    break;
                }
                int randomIndex = SeededRandom.NextInt(indices.Count);
                int boardIndex = indices[randomIndex];


                // Visited cells are redrawn until an unvisited one turns up or none remain. The
                // check after the loop catches the case where the last candidate was also visited.
                while (pathMoveIndexlist.Contains(boardIndex))
                {
                    indices.Remove(boardIndex);
                    if (indices.Count <= 0)
                    {
                        break;
                    }
                    randomIndex = SeededRandom.NextInt(indices.Count);
                    boardIndex = indices[randomIndex];
                }


                if(pathMoveIndexlist.Contains(boardIndex))
                {
                    break;
                }

                Vector2 targetPosition = board.GetScreenPos(boardIndex);
                // Step i lands at (i + 1) * snakeStepDelay. For example, i = 2 with a delay of 0.1
                // gives 0.3, and the same time delays eating that cell.
                float targetTime = (i + 1) * settings.snakeStepDelay;
                int direction = board.GetDirection(previousBoardIndex, boardIndex);

                path.Add(new MoveStep
                {
                    targetPosition = targetPosition,
                    targetTime = targetTime,
                    direction = direction
                });

                previousBoardIndex = boardIndex;
                pathMoveIndexlist.Add(boardIndex);

                EatItem(previousBoardIndex, targetTime);
            }
            pathMoveIndexlist.Clear();

            CreateSnakeItem(activatedIndex, path);

            ActivatedCompanion();
            EnterHandleItemsPhase();
        }

        /// <summary>
        /// Creates the snake through InitItemSignal at the start cell, marks it Recycle and queues
        /// an Activated event that carries the path under the "path" key.
        /// </summary>
        void CreateSnakeItem(int index, List<MoveStep> path)
        {
            Entity item = entityCache.CreateEntity();

            initItem.Dispatch(item, "n", index, new InitItemOptionsVO() { initFromLevelData = false });
            item.AddComponent(CId.Recycle);

            ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event e = new ItemEvents.Event()
            {
                id = ItemEventId.Activated
            };
            e.options["path"] = path;
            events.events.Add(e);
        }


        /// <summary>
        /// Removes Eatable from the cell's item, then gives every entity at the cell an
        /// ItemEventsBaseDelay of targetTime. An item with CollateralDelay gets a Triggered event
        /// carrying that delay, the Triggered component and a block on AutoMerging. Any other cell
        /// has its cover, item and field hit with destroy set, in that order.
        /// </summary>
        void EatItem(int boardIndex, float targetTime = 0)
        {
            Entity sourceItem = board.GetItemAt(LayerId.Items, boardIndex);
            sourceItem.RemoveComponent(CId.Eatable);

            IList<Entity> itemsAtIndex = board.GetItemsAt(boardIndex);
            foreach (Entity entity in itemsAtIndex)
            {
                Delay delay = entity.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
                delay.delay = targetTime;
            }
            if (sourceItem.HasComponent(CId.CollateralDelay))
            {
                ItemEvents itemEvents = sourceItem.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event triggerEvent = new ItemEvents.Event() { id = ItemEventId.Triggered };
                triggerEvent.AddBaseDelay(sourceItem);
                itemEvents.events.Add(triggerEvent);
                sourceItem.EnsureComponent(CId.Triggered);
                sourceItem.PreventComponent(CId.AutoMerging);
            }
            else
            {
                Entity yayBow = board.GetItemAt(LayerId.Covers, boardIndex);
                HitLayer(LayerId.Covers, boardIndex, targetTime, true);
                HitLayer(LayerId.Items, boardIndex, targetTime, true);
                HitLayer(LayerId.Fields, boardIndex, targetTime, true);
            }
        }

        /// <summary>
        /// Timing comes from the base delay that EatItem set beforehand, not from the dispatch.
        /// </summary>
        private void HitLayer(LayerId layer, int boardIndex, float targetTime, bool destroy)
        {
            Entity item = board.GetItemAt(layer, boardIndex);
            hitItem.Dispatch(item, destroy);
        }
    }
}
