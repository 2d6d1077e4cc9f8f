/*
 * Visits every board index and checks the item on the Items layer for a Rotating component.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
    public class RotateCannons : Command {
        [Inject]
        public IBoard board { get; set; }

        public override void Execute() {
            foreach (var i in board.allIndices) {
                Entity item = board.GetItemAt (LayerId.Items, i);
                if (item.HasComponent (CId.Rotating)) {

                }
            }
        }
    }
}
