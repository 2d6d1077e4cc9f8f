/*
 * HandleColor dispatches a hit on all layers at each index it receives. After base.Execute, the
 * neighbours of every index in colorIndices are hit in one dispatch.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
    public class SolveColors : HandleColors {
        [Inject]
        public HitNeighborsSignal hitNeighbors { get; set; }
        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        public override void Execute() {
            base.Execute ();
            hitNeighbors.Dispatch (colorIndices, false);
        }

        protected override void HandleColor(int index) {
            hitAllLayers.Dispatch (index, false);
        }
    }
}
