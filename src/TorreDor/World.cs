/*
 * Describes a run of levels from startIndex with its background and sound; CompareTo orders worlds
 * by startIndex.
 */
using System;

namespace TorreDor
{
    public class World : IComparable<World>
    {
        public int startIndex { get; set; }
        public string background { get; set; }
        public string sound { get; set; }


        public int CompareTo(World other)
        {
            return startIndex.CompareTo(other.startIndex);
        }
    }
}
