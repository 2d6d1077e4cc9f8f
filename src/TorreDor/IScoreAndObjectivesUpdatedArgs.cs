/*
 * Event payload carrying the objective progress list and a float completion percentage, both
 * settable.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IScoreAndObjectivesUpdatedArgs
    {
        IList<ObjectiveProgress> progress { get; set; }
        float completionPercentage { get; set; }
    }
}
