/*
 * Contract for the floor positions of one my page animation on one background. GetForbiddenPos
 * lists the position indexes on the floor where an avatar playing that animation may stand.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMP_Position_Forbidden : IUpdateable
    {
        int animationID { get; set; }
        int bgID { get; set; }

        List<int> GetForbiddenPos();
    }
}
