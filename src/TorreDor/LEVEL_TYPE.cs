/*
 * Map node kinds, NORMAL as 0 and LOCK as 1, read through nodeType.
 */
using UnityEngine;

namespace TorreDor
{
    public enum LEVEL_TYPE
    {
        NORMAL,
        LOCK
    }
}
