/*
 * Command that applies a colored hit to the wheel pieces next to a match. Each neighbor wheel not
 * held by a cover gets the hit color ticked off. An unfinished wheel queues a delayed
 * ActivateColor event and pulls the combo items toward itself. A finished wheel hits the whole
 * board, damages bosses and is scored and dissolved. All effects reach the board through item
 * event queues and dispatched signals.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
    public class HitWheel : Command {
        /// <summary>
        /// Delay given to the ActivateColor and Triggered events queued here.
        /// </summary>
        private const float DELAY = 0.8f;
        

        [Inject]
        public HitWheelData hitWheelData { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }

        [Inject]
        public DissolveItemSignal dissolveItem { get; set; }

        [Inject]
        public HitCollateralSignal hitCollateral { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        public override void Execute() {

            foreach (int neighborIndex in hitWheelData.neighborIndices) {

                Entity neighborItem = board.GetItemAt(LayerId.Items, neighborIndex);

                if (neighborItem.HasComponent(CId.Wheel) && !itemHelper.IsCoverConstrain(neighborIndex)) {
                    Wheel wheel = neighborItem.GetComponent<Wheel>(CId.Wheel);

                    // A Random hit counts as needed; ActivateColor then resolves it to one
                    // remaining color.
                    if (wheel.IsNeededColor(hitWheelData.hitColor)) {
                        ColorId color = wheel.ActivateColor(hitWheelData.hitColor);

                        if (wheel.IsComplete) {
                            OnWheelFinished(neighborItem);
                        } else {
                            // The resolved color, not the raw hit color, is put into the event
                            // options.
                            AddItemEven(neighborItem, ItemEventId.ActivateColor, DELAY).options["color"] = color;
                            TriggerMergeEffect(neighborItem);
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Every combo item gets a Merge event aimed at the wheel's screen position, which is taken
        /// from its BoardPosition index.
        /// </summary>
        private void TriggerMergeEffect(Entity wheel) {
            int wheelIndex = wheel.GetComponent<BoardPosition>(CId.BoardPosition).index;
            UnityEngine.Vector2 targetPosition = board.GetScreenPos(wheelIndex);

            foreach (int comboIndex in hitWheelData.comboIndices) {
                Entity comboItem = board.GetItemAt(LayerId.Items, comboIndex);
                AddItemEven(comboItem, ItemEventId.Merge).options["targetPosition"] = targetPosition;
            }

        }

        private void OnWheelFinished(Entity item) {
            int allColorCounter = 0;
            //Explode or score item itself
            foreach(int index in board.allIndices) {
                hitCollateral.Dispatch(index, false);
                if(board.GetItemAt(LayerId.Items, index).HasComponent(CId.ItemColor)) {
                    allColorCounter++;
                }
                
            }

            hitBoss.Dispatch(board.allIndices, allColorCounter, true);

            AddItemEven(item, ItemEventId.Triggered, DELAY);
            // The item is marked for objectives, charged and scored, but removeView and spawnItem
            // are false, so its view stays and no replacement spawns before the dissolve.
            item.EnsureComponent<RegisterObjective>(CId.RegisterObjective).amount = 1;
            item.EnsureComponent(CId.Charge);

            item.EnsureComponent<ToBeScored>(CId.ToBeScored);
            removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options { removeView = false, spawnItem = false });

            dissolveItem.Dispatch(item);
        }

        /// <summary>
        /// Creates the ItemEvents component when it is missing, appends the event, and returns it
        /// so callers can fill its options.
        /// </summary>
        private ItemEvents.Event AddItemEven(Entity item, ItemEventId id, float delay = 0) {
            var eventAction = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            var ev = new ItemEvents.Event { id = id };
            ev.delay = delay;
            eventAction.events.Add(ev);
            return ev;
        }
    }


    /// <summary>
    /// Input for HitWheel: the cells to check for wheels, the combo cells that merge toward a
    /// wheel, and the hit color.
    /// </summary>
    public class HitWheelData {
        public IList<int> neighborIndices { get; set; }
        public IList<int> comboIndices { get; set; }
        public ColorId hitColor { get; set; }
    }

}
