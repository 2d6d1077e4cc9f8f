/*
 * Sends the items at move.origin and move.target to each other's cells over
 * settings.snapBackDuration. It gives them swap events, resets any shooting direction and enters
 * the RenderSnappingBack phase.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
    public class RevertSwapping : Command {
        [Inject]
        public ICurrentMove move { get; set; }
        [Inject]
        public IGamePhases phases { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        public override void Execute() {
            Entity shooter = board.GetItemAt (LayerId.Items, move.origin);
            Entity target = board.GetItemAt (LayerId.Items, move.target);

            moveItemTo.Dispatch (shooter, move.target, settings.snapBackDuration, false);
            moveItemTo.Dispatch (target, move.origin, settings.snapBackDuration, false);

            // The target gets SwapToItems aimed at the Items layer, and the shooter gets
            // SwapFromItems aimed at the Covers layer.
            AddItemEventSwapping (shooter, false);
            AddItemEventSwapping (target, true);

            if (shooter.HasComponent (CId.ShootingDirection)) {
                AddItemEventDirection (shooter, 0);
            }
            if (target.HasComponent (CId.ShootingDirection)) {
                AddItemEventDirection (target, 0);
            }
            phases.Enter (PhaseType.RenderSnappingBack);
        }

        private void AddItemEventSwapping(Entity item, bool active) {
            var itemEvents = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
            var itemEvent = new ItemEvents.Event { id = active ? ItemEventId.SwapToItems : ItemEventId.SwapFromItems };
            itemEvent.options ["target_layer"] = active ? LayerId.Items : LayerId.Covers;
            itemEvents.events.Add (itemEvent);
        }

        /// <summary>
        /// Queues a ResetRotation event and sets ShootingDirection.direction to 0 when the item has
        /// that component.
        /// </summary>
        private void AddItemEventDirection(Entity item, int direction) {
            var itemEvents = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
            var resetRotation = new ItemEvents.Event { id = ItemEventId.ResetRotation };
            itemEvents.events.Add (resetRotation);

            if (item.HasComponent (CId.ShootingDirection)) {
                ShootingDirection sd = item.GetComponent<ShootingDirection> (CId.ShootingDirection);
                sd.direction = 0;
            }
        }
    }
}
