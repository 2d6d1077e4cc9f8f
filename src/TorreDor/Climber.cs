/*
 * Holds whether climbers should climb and the climber entities that reached the top; Reset empties
 * the list in place, so references to it stay valid.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class Climber : IClimber
    {
        public bool shouldClimb { get; set; }
        public IList<Entitas.Entity> climbersReachedTop { get; private set; }

        public Climber()
        {
            climbersReachedTop = new List<Entitas.Entity>();
        }

        [PostConstruct]
        public void Reset()
        {
            shouldClimb = false;
            climbersReachedTop.Clear();
        }
    }
}
