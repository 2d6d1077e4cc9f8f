/*
 * Tutorials are looked up by a level name string and can be added in bulk through AddRange.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ITutorialList : IUpdateable
    {
        ITutorial GetTutorial(string levelName);

        void AddRange(IEnumerable<ITutorial> tutorials);
    }
}
