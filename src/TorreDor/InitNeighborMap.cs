/*
 * Fills the board's neighbour maps once the board has its size. The board is a grid of hexagons
 * in columns, where every odd column sits half a cell higher than the even ones (Board.GetScreenY),
 * so a cell's side neighbours depend on its column: for an even column x the north-east neighbour
 * is (x+1, y) and the south-east one (x+1, y+1); for an odd column they are (x+1, y-1) and
 * (x+1, y). West works the same way. North and south are (x, y-1) and (x, y+1). Cells off the
 * board are left out, so a corner cell has fewer than six neighbours.
 * For each index the board gets the neighbours in direction order (neighborsIndices), direction
 * -> neighbour (directionNeighborMap) and neighbour -> direction (neighborDirectionMap).
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class InitNeighborMap : Command
    {
        [Inject]
        public IBoard board { get; set; }

        public override void Execute()
        {
            var neighborDirectionMap = new List<IDictionary<int, int>>();
            var directionNeighborMap = new List<IDictionary<int, int>>();
            var neighborsIndices = new List<IList<int>>();

            for (int index = 0; index < board.count; index++)
            {
                var toDirection = new Dictionary<int, int>();
                var toNeighbor = new Dictionary<int, int>();
                var neighbors = new List<int>();

                int x = board.GetGridX(index);
                int y = board.GetGridY(index);
                for (int direction = 0; direction < BoardNeighbors.COUNT; direction++)
                {
                    int neighbor = GetNeighbor(x, y, direction);
                    if (neighbor >= 0)
                    {
                        toDirection[neighbor] = direction;
                        toNeighbor[direction] = neighbor;
                        neighbors.Add(neighbor);
                    }
                }

                neighborDirectionMap.Add(toDirection);
                directionNeighborMap.Add(toNeighbor);
                neighborsIndices.Add(neighbors);
            }

            board.neighborDirectionMap = neighborDirectionMap;
            board.directionNeighborMap = directionNeighborMap;
            board.neighborsIndices = neighborsIndices;
        }

        // The index of the cell next to (x, y) in that direction, or -1 when it is off the board.
        private int GetNeighbor(int x, int y, int direction)
        {
            // Rows a side neighbour is found in: the same row and the one above for an odd column,
            // the same row and the one below for an even column.
            int upperSideY = x % 2 != 0 ? y - 1 : y;
            int lowerSideY = upperSideY + 1;

            int nx = x;
            int ny = y;
            if (direction == BoardNeighbors.NORTH)
            {
                ny = y - 1;
            }
            else if (direction == BoardNeighbors.NORTH_EAST)
            {
                nx = x + 1;
                ny = upperSideY;
            }
            else if (direction == BoardNeighbors.SOUTH_EAST)
            {
                nx = x + 1;
                ny = lowerSideY;
            }
            else if (direction == BoardNeighbors.SOUTH)
            {
                ny = y + 1;
            }
            else if (direction == BoardNeighbors.SOUTH_WEST)
            {
                nx = x - 1;
                ny = lowerSideY;
            }
            else if (direction == BoardNeighbors.NORTH_WEST)
            {
                nx = x - 1;
                ny = upperSideY;
            }

            if (nx < 0 || nx >= board.width || ny < 0 || ny >= board.height)
            {
                return -1;
            }
            return board.GetIndex(nx, ny);
        }
    }
}
