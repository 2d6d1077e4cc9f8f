/*
 * One grid of a level layout: a list of rows, each a string with one character per column, as the
 * level files store them (row y is the board's grid row y). Width is the length of the first row.
 * Get and Set address a cell by column x and row y; GetCountOf counts the cells holding a code.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class LevelMatrix
    {
        private readonly List<char[]> _rows = new List<char[]>();

        public int width { get; private set; }

        public int height
        {
            get { return _rows.Count; }
        }

        /// <summary>
        /// Takes the rows as written, e.g. ["O-O", "OOO"] gives width 3 and height 2.
        /// </summary>
        public LevelMatrix(IList<string> rows)
        {
            foreach (string row in rows)
            {
                _rows.Add((row ?? "").ToCharArray());
            }
            width = _rows.Count > 0 ? _rows[0].Length : 0;
        }

        /// <summary>
        /// A width by height grid with every cell set to fill.
        /// </summary>
        public LevelMatrix(int width, int height, char fill)
        {
            for (int y = 0; y < height; y++)
            {
                _rows.Add(new string(fill, width).ToCharArray());
            }
            this.width = width;
        }

        /// <summary>
        /// False for a cell outside the grid, including past the end of a short row.
        /// </summary>
        public bool Contains(int x, int y)
        {
            return y >= 0 && y < _rows.Count && x >= 0 && x < _rows[y].Length;
        }

        public char Get(int x, int y)
        {
            return _rows[y][x];
        }

        public void Set(int x, int y, char value)
        {
            _rows[y][x] = value;
        }

        public int GetCountOf(char value)
        {
            int count = 0;
            foreach (char[] row in _rows)
            {
                foreach (char cell in row)
                {
                    if (cell == value)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The rows as strings again, in the form the level files store.
        /// </summary>
        public List<string> ToRows()
        {
            var rows = new List<string>();
            foreach (char[] row in _rows)
            {
                rows.Add(new string(row));
            }
            return rows;
        }
    }
}
