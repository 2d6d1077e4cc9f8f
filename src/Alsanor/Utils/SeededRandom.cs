/*
 * The game's shared random numbers. It starts from a seed taken from the clock; calling Init with a seed
 * restarts the sequence, so the same seed gives the same numbers in the same order (repeatable play).
 */
using System;

namespace Alsanor.Utils
{
    public static class SeededRandom
    {
        private static readonly object _lock = new object();
        private static Random _random;
        private static int _seed;

        /// <summary>
        /// The seed the current sequence started from.
        /// </summary>
        public static int Seed
        {
            get
            {
                lock (_lock)
                {
                    EnsureRandom();
                    return _seed;
                }
            }
        }

        public static void Init(int seed)
        {
            lock (_lock)
            {
                _seed = seed;
                _random = new Random(seed);
            }
        }

        /// <summary>
        /// A number from 0 up to, not including, max; 0 when max is 0 or less.
        /// </summary>
        public static int NextInt(int max)
        {
            return NextInt(0, max);
        }

        /// <summary>
        /// A number from min up to, not including, max; min when max is not above min.
        /// </summary>
        public static int NextInt(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (_lock)
            {
                EnsureRandom();
                return _random.Next(min, max);
            }
        }

        /// <summary>
        /// A number from 0 up to, not including, 1.
        /// </summary>
        public static float NextFloat()
        {
            lock (_lock)
            {
                EnsureRandom();
                return _random.Next(1 << 24) / (float)(1 << 24);
            }
        }

        private static void EnsureRandom()
        {
            if (_random == null)
            {
                _seed = Environment.TickCount;
                _random = new Random(_seed);
            }
        }
    }
}
