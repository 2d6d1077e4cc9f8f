/*
 * Write-only progress list, inherited by the banner, pre-start and serial-level view interfaces.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IObjectivesView
    {
        IList<ObjectiveProgress> progress { set; }
    }
}
