/*
 * State for climbing: a settable shouldClimb flag and a read-only list of entities that reached
 * the top.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public interface IClimber
    {
        bool shouldClimb { get; set; }
        IList<Entity> climbersReachedTop { get; }
    }
}
