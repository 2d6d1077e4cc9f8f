/*
 * Queue of pending Moving tweens for one item, empty when created.
 */
using System.Collections.Generic;

namespace TorreDor {
    public class MovingQueue : Hex4Component
    {
        public Queue<Moving> queue { get; set; }

        public MovingQueue() {
            queue = new Queue<Moving>();
        }

    }
}
