/*
 * Updateable table of ICornerAnim keyed by int, with a lookup by level.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ICornerAnimList : IUpdateable
    {
        Dictionary<int, ICornerAnim> cornerAnimList { get; }

        ICornerAnim GetCornerAnimByLevel(int level);
    }
}
