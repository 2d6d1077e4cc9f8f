/*
 * Numbers the six board directions 0 to 5 clockwise from NORTH by COUNT++, relying on static
 * fields initializing in text order and leaving COUNT at 6; BEAM and NONE are negative markers
 * outside that range.
 */
namespace TorreDor
{
    // 棋盘上的六个方向。不推荐使用这个类，因为这个类可能会发生变化。
    public class BoardNeighbors
    {
        public static int BEAM = -2;
        public static int NONE = -1;

        public static int COUNT = 0;

        public static int NORTH = COUNT++;

        public static int NORTH_EAST = COUNT++;

        public static int SOUTH_EAST = COUNT++;

        public static int SOUTH = COUNT++;

        public static int SOUTH_WEST = COUNT++;

        public static int NORTH_WEST = COUNT++;

        public static int OPPOSITE_OF(int dir)
        {
            // Valid for 0..5 only; e.g. NORTH_EAST (1) maps to SOUTH_WEST (4).
            return (dir + 3) % 6;
        }

    }
}
