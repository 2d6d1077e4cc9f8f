/*
 * Sends a snake on a random walk from the activated cell, eating one eatable cell per step for up
 * to snakeMaxSteps steps. Each step records a MoveStep with screen position, time and direction.
 * EatItem uses that same time as the cell's event delay, so each cell's effects line up with the
 * snake's arrival. The finished path is attached to a new snake item's Activated event before the
 * companion is marked activated and the handle-items phase starts.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;
using Entitas;

namespace TorreDor
{
    public class BoostActivateSnakeCompanion : BoostActivateCompanion
    {
        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public InitItemSignal initItem { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public HitItemSignal hitItem { get; set; }

        public override void Execute()
        {
            // Nothing happens unless the start cell is eatable.
            if (!board.GetItemAt(LayerId.Items, activatedIndex).HasComponent(CId.Eatable))
            {
                return;
            }

            int currentItemIndex = activatedIndex;
            List<MoveStep> path = new List<MoveStep>();
            int maxSteps = settings.snakeMaxSteps;

            // The start cell is eaten at time zero and opens the path with no direction.
            EatItem(currentItemIndex, 0);
            path.Add(new MoveStep { targetPosition = board.GetScreenPos(currentItemIndex), targetTime = 0, direction = BoardNeighbors.NONE });
            for (int i = 0; i < maxSteps; ++i)
            {
                List<int> possibleNeighbors = new List<int>(board.GetNeighborIndices(currentItemIndex));

                // Iterates backwards so RemoveAt keeps unvisited entries in place. Eaten cells
                // have lost Eatable, so the snake never re-enters a cell it has already visited.
                for (int j = possibleNeighbors.Count - 1; j >= 0; --j)
                {
                    Entity curItemNeighbor = board.GetItemAt(LayerId.Items, possibleNeighbors[j]);
                    if (!curItemNeighbor.HasComponent(CId.Eatable) || curItemNeighbor.HasComponent(CId.DestroyStopping))
                    {
                        possibleNeighbors.RemoveAt(j);
                    }
                }

                // A dead end stops the walk early; the path built so far is still used.
                if (possibleNeighbors.Count == 0)
                {
                    break;
                }

                int nextNeigborIndex = SeededRandom.NextInt(possibleNeighbors.Count);
                int nextItemIndex = possibleNeighbors[nextNeigborIndex];
                var nextPosition = board.GetScreenPos(nextItemIndex);
                // Step i lands at (i + 1) times snakeStepDelay; for example, a delay of 0.1 gives
                // 0.1, 0.2 and 0.3 for the first three steps.
                float snakeTargetTime = (i + 1) * settings.snakeStepDelay;

                int nextDirection = board.GetDirection(currentItemIndex, nextItemIndex);

                path.Add(new MoveStep { targetPosition = nextPosition, targetTime = snakeTargetTime, direction = nextDirection });

                currentItemIndex = nextItemIndex;
                EatItem(currentItemIndex, snakeTargetTime);
            }

            CreateSnakeItem(activatedIndex, path);
            ActivatedCompanion();
            EnterHandleItemsPhase();
        }

        private void CreateSnakeItem(int index, List<MoveStep> path)
        {
            Entity snake = entityCache.CreateEntity();
            initItem.Dispatch(snake, "n", index, new InitItemOptionsVO { initFromLevelData = false });
            snake.AddComponent(CId.Recycle);
            var itemEvents = snake.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var eventData = new ItemEvents.Event { id = ItemEventId.Activated };
            // The path travels in the options of the new item's Activated event, under the key
            // path.
            eventData.options["path"] = path;
            itemEvents.events.Add(eventData);
        }

        private void EatItem(int boardIndex, float targetTime)
        {
            var item = board.GetItemAt(LayerId.Items, boardIndex);

            // Removing Eatable first marks the cell as visited for the walk in Execute.
            item.RemoveComponent(CId.Eatable);

            var items = board.GetItemsAt(boardIndex);
            foreach (var curItem in items)
            {
                // Every entity at the cell, not just the Items layer, gets the arrival time as its
                // event base delay.
                curItem.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay = targetTime;
            } 

            // Items with CollateralDelay are triggered rather than hit: they get a Triggered event
            // carrying their base delay and the Triggered component, and AutoMerging is prevented.
            if (item.HasComponent(CId.CollateralDelay))
            {
                var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                var eventData = new ItemEvents.Event { id = ItemEventId.Triggered };
                eventData.AddBaseDelay(item);
                itemEvents.events.Add(eventData);
                item.EnsureComponent(CId.Triggered);
                item.PreventComponent(CId.AutoMerging);
            }
            else
            {
                // The cover is read before the hits, so the HitStopping check uses the cover
                // present on arrival. The Fields layer is hit, without destroy, only when neither
                // the item nor that cover has HitStopping.
                var cover = board.GetItemAt(LayerId.Covers, boardIndex);
                HitLayer(LayerId.Covers, boardIndex, targetTime, true);
                HitLayer(LayerId.Items, boardIndex, targetTime, true);
                if (!item.HasComponent(CId.HitStopping) && !cover.HasComponent(CId.HitStopping))
                {
                    HitLayer(LayerId.Fields, boardIndex, targetTime, false);
                }
            }
        }

        private void HitLayer(LayerId layer, int boardIndex, float targetTime, bool destroy)
        {
            var layerEntity = board.GetItemAt(layer, boardIndex);
            hitItem.Dispatch(layerEntity, destroy);
        }
    }
}
