/*
 * Keeps a width-by-height grid of staggered cells, numbered row by row, with one entity slot per
 * cell for each LayerId. It answers queries about items, neighbours, blocked edges and screen
 * positions. Init must run first: it sizes every layer, builds the index lists and empties the
 * component cache, dropping any earlier layer contents. Neighbour relations come from the
 * externally set neighborDirectionMap, directionNeighborMap and neighborsIndices, which every
 * neighbour, radius and direction-walk method reads, so they must match the current size before
 * such calls. Reads go through GetItemAt, which returns a shared empty entity instead of null,
 * while the Find methods scan cells in index order.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Entitas;

using UnityEngine;


namespace TorreDor
{
    public class Board : IBoard
    {
        /// <summary>
        /// Added to every value GetScreenY returns, shifting the whole board one unit down on
        /// screen.
        /// </summary>
        const float SCREEN_Y_OFFSET = -1f;
        //board data
        public int width { get; private set; }

        public int height { get; private set; }

        public int count { get; private set; }

        /// <summary>
        /// Added to a cell's grid row before HaveBlockEdge reads the level's block-edge data, so
        /// board rows map to level rows shifted by this amount.
        /// </summary>
        public int scrollOffset { get; set; }

        public IList<int> allIndices { get; private set; }

        /// <summary>
        /// Init empties this list and nothing else here fills it; FindRandomItemWithComponent draws
        /// only from indices in it, so it must be filled through the live list exposed below.
        /// </summary>
        List<int> _allNormalGemIndices = new List<int>();
        public IList<int> allNormalGemIndices { get { return _allNormalGemIndices; } }

        public IList<int> allIndicesByScreenPositionBottomRightToTop { get; private set; }
        public IList<int> allIndicesByScreenPositionBottomLeftToTop { get; private set; }
        /// <summary>
        /// Per cell index, maps a neighbour's index to the direction code toward it; AreNeighbors,
        /// FindBlockEdgeNeighbor and GetDirection read it.
        /// </summary>
        public IList<IDictionary<int, int>> neighborDirectionMap { get; set; }
        /// <summary>
        /// Per cell index, maps a direction code to the neighbour index; a missing key means no
        /// neighbour that way, which GetNeighborIndex turns into -1.
        /// </summary>
        public IList<IDictionary<int, int>> directionNeighborMap { get; set; }
        /// <summary>
        /// Per cell index, the neighbour indices used by the radius search and
        /// HaveNoBlockEdgeNeighbor.
        /// </summary>
        public IList<IList<int>> neighborsIndices { get; set; }


        public void Init(int w, int h)
        {
            // Gives the shared empty entity its CId.None component before any lookup can return
            // it.
            _nonItem.EnsureComponent(CId.None);
            width = w;
            height = h;
            count = width * height;
            // The old list is emptied before it is replaced, so code still holding it sees an
            // empty list rather than stale indices.
            if (allIndices != null)
            {
                allIndices.Clear();
                allIndices = null;
            }
            allIndices = new List<int>();
            allNormalGemIndices.Clear();
            for (int i = 0; i < count; i++)
            {
                allIndices.Add(i);
            }

            CalculateAllIndicesByScreenPositionReversed();

            _layerIds.Clear();

            _layers.Clear();
            // One slot list per LayerId value, each pre-filled with count nulls so SetItemAt can
            // write any index in 0..count-1. GetItemsOn later picks a list by casting the enum to
            // int, which matches these positions only when the LayerId values run 0, 1, 2 and so
            // on.
            foreach (LayerId layerId in System.Enum.GetValues(typeof(LayerId)))
            {
                _layerIds.Add(layerId);
                List<Entity> items = new List<Entity>();
                for (int i = 0; i < count; i++)
                {
                    items.Add(null);
                }
                _layers.Add(items);
            }
            // Cached index lists from FindFixedItemListWithComponent describe the old layout, so
            // they are dropped.
            _fixedItemList.Clear();
        }

        /// <summary>
        /// Builds two visiting orders of all cells, both going row by row from the bottom row up.
        /// The first starts at a row's right end, takes every second column leftwards, then the
        /// remaining columns leftwards from the second-rightmost; width 3 and height 2 give 5, 3,
        /// 4, 2, 0, 1. The second starts each row at column 0 and takes the even columns left to
        /// right, then the odd ones; width 3 gives 3, 5, 4, 0, 2, 1.
        /// </summary>
        void CalculateAllIndicesByScreenPositionReversed()
        {
            if (allIndicesByScreenPositionBottomRightToTop != null)
            {
                allIndicesByScreenPositionBottomRightToTop.Clear();
                allIndicesByScreenPositionBottomRightToTop = null;
            }
            allIndicesByScreenPositionBottomRightToTop = new List<int>();
            int index = count - 1;
            // oddColumn is the column where a row's first leftward pass ends and evenColumn where
            // the second ends: 0 and 1 for width 3, 1 and 0 for width 4.
            int oddColumn = (width + 1) % 2;
            int evenColumn = width % 2;
            while (index >= 0)
            {
                allIndicesByScreenPositionBottomRightToTop.Add(index);
                if (index % width == oddColumn)
                {
                    // End of the first pass: after the -2 below this lands on the same row's
                    // second-rightmost column, e.g. width 3, index 3 becomes 4.
                    index += (width - oddColumn);
                }
                else if (index % width == evenColumn)
                {
                    // End of the second pass: after the -2 this lands on the rightmost column of
                    // the row above, e.g. width 3, index 4 becomes 2.
                    index += (oddColumn);
                }
                index -= 2;
            }


            if (allIndicesByScreenPositionBottomLeftToTop != null)
            {
                allIndicesByScreenPositionBottomLeftToTop.Clear();
                allIndicesByScreenPositionBottomLeftToTop = null;
            }
            allIndicesByScreenPositionBottomLeftToTop = new List<int>();
            // Start at column 0 of the bottom row.
            index = count - width;

            while (index >= 0)
            {
                allIndicesByScreenPositionBottomLeftToTop.Add(index);
                if (index % width == (width - 1 - oddColumn))
                {
                    // Last even column reached: after the +2 this lands on column 1 of the same
                    // row, e.g. width 3, index 5 becomes 4.
                    index -= (width - oddColumn);
                }
                else if (index % width == (width - 1 - evenColumn))
                {
                    // Last odd column reached: after the +2 this lands on column 0 of the row
                    // above, and goes negative to end the loop after the top row.
                    index -= (width * 2 + oddColumn);
                }
                index += 2;
            }
        }

        /// <summary>
        /// True only for bottom-row cells whose column (index % width) is even; with width 3 and
        /// count 6 that is indices 3 and 5.
        /// </summary>
        public bool IsInvisible(int index)
        {
            int lastLine = count - width;
            var row = index % width;
            return index >= lastLine && row % 2 == 0;
        }

        /// <summary>
        /// Row-major with x as column and y as row: with width 3, (2, 1) is index 5. Bounds are not
        /// checked.
        /// </summary>
        public int GetIndex(int x, int y)
        {
            return y * width + x;
        }

        //layers
        IList<LayerId> _layerIds = new List<LayerId>();
        IList<IList<Entity>> _layers = new List<IList<Entity>>();
        /// <summary>
        /// One entity returned in place of null by GetItemAt, GetValidItem and GetNeighbor, so
        /// callers can call HasComponent or GetComponent without null checks.
        /// </summary>
        private Entity _nonItem = new Entity(CId.count);

        /// <summary>
        /// Writes straight into the live layer list; index must be within 0..count-1, and null
        /// empties the cell.
        /// </summary>
        public void SetItemAt(LayerId layerId, Entity item, int index,bool isCheck = false)
        {
            GetItemsOn(layerId)[index] = item;
        }

        /// <summary>
        /// Returns the shared empty entity both for an empty slot and for an index outside
        /// 0..count-1, so the result is never null.
        /// </summary>
        public Entity GetItemAt(LayerId layerId, int index)
        {
            var items = GetItemsOn(layerId);
            if (index >= 0 && index < items.Count)
            {
                return items[index] ?? _nonItem;
            }
            return _nonItem;
        }

        /// <summary>
        /// you must not change something what is attached to the return var! so It might be better to make a deep copy...
        /// </summary>
        /// <param name="layerId"></param>
        /// <returns></returns>
        IList<Entity> GetItemsOn(LayerId layerId)
        {
            // Selects the layer list by the enum's integer value, relying on the order Init built.
            return _layers[(int)layerId];
        }

        /// <summary>
        /// Collects a cell's non-null occupants in layer order. Unlike GetItemAt it skips empty
        /// slots instead of returning the shared entity, and index is not range-checked.
        /// </summary>
        public IList<Entity> GetItemsAt(int index)
        {
            List<Entity> result = new List<Entity>();
            for (int i = 0; i < _layerIds.Count; i++)
            {
                var item = _layers[i][index];
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public IDictionary<LayerId, Entity> GetItemLayerMap(int index)
        {
            // Every LayerId gets a key, with the shared empty entity for unoccupied layers.
            IDictionary<LayerId, Entity> result = new Dictionary<LayerId, Entity>();
            foreach (LayerId layerId in System.Enum.GetValues(typeof(LayerId)))
            {
                result[layerId] = GetItemAt(layerId, index);
            }
            return result;
        }

        public Entity RemoveItem(LayerId layerId, int index)
        {
            // Returns the previous occupant, or the shared empty entity if there was none. The
            // clearing write is unchecked, so index must be within 0..count-1.
            var result = GetItemAt(layerId, index);
            GetItemsOn(layerId)[index] = null;
            return result;
        }

        public Entity GetNeighbor(LayerId layerId, int index, int dir)
        {
            IDictionary<int, int> toNeighbors = directionNeighborMap[index];
            var item = _nonItem;
            if (toNeighbors.ContainsKey(dir))
            {
                int neighborIndex = toNeighbors[dir];
                item = GetItemAt(layerId, neighborIndex);
            }
            return item;
        }

        /// <summary>
        /// -1 means no neighbour in that direction; the direction walks below stop on it through
        /// their i &gt;= 0 condition.
        /// </summary>
        public int GetNeighborIndex(int index, int dir)
        {
            IDictionary<int, int> toNeighbors = directionNeighborMap[index];
            if (!toNeighbors.ContainsKey(dir))
            {
                return -1;
            }
            return toNeighbors[dir];
        }

        public IList<int> GetNeighborIndices(int index)
        {
            return neighborsIndices[index];
        }

        public IList<IList<int>> GetNeighborIndicesInRadius(int startIndex, int radius)
        {
            List<int> startIndices = new List<int>();
            startIndices.Add(startIndex);
            return GetNeighborIndicesInRadius(startIndices, radius);
        }

        /// <summary>
        /// Breadth-first search by rings: result[0] holds cells one step from any start cell,
        /// result[1] those two steps away, and so on, each cell appearing once and start cells
        /// never. One start cell with six neighbours and radius 2 gives those six, then the next
        /// ring. The loop stops at the first empty ring, so the list can be shorter than radius;
        /// radius 0 or less gives an empty list.
        /// </summary>
        public IList<IList<int>> GetNeighborIndicesInRadius(IList<int> startIndices, int radius)
        {
            List<IList<int>> result = new List<IList<int>>();
            // Seeded with the start cells so they are never reported; each Contains check scans
            // every cell seen so far.
            List<int> checkedIndices = new List<int>(startIndices);
            IList<int> indicesToCheck = startIndices;
            for (int r = 0; r < radius; r++)
            {
                List<int> resultsOfRadius = new List<int>();
                for (int i = 0; i < indicesToCheck.Count; i++)
                {
                    //check each neighbor
                    int indexToCheck = indicesToCheck[i];
                    IList<int> validNeighbors = neighborsIndices[indexToCheck];
                    for (int j = 0; j < validNeighbors.Count; j++)
                    {
                        int indexToAdd = validNeighbors[j];
                        if (!checkedIndices.Contains(indexToAdd))
                        {
                            checkedIndices.Add(indexToAdd);
                            resultsOfRadius.Add(indexToAdd);
                        }
                    }
                }
                if (resultsOfRadius.Count == 0)
                {
                    //terminate when there are no more to check
                    break;
                }
                indicesToCheck = resultsOfRadius;
                result.Add(resultsOfRadius);
            }
            //note: this contains not the block itself in any radius level
            return result;
        }

        public bool AreNeighbors(int originIndex, int targetIndex)
        {
            // Reads neighborDirectionMap, whose keys are neighbour indices, not directions.
            return neighborDirectionMap[originIndex].ContainsKey(targetIndex);
        }

        /// <summary>
        /// Each edge between two neighbours is recorded on one cell only, on its side 2, 3 or 4.
        /// For direction 0, 1 or 5 from origin, the edge is on the target's side 3, 4 or 2; for 2,
        /// 3 or 4 it is on origin's side with the same code. Returns the owning cell and sets
        /// direction to that side; both are -1 for non-neighbours.
        /// </summary>
        public int FindBlockEdgeNeighbor(int originIndex, int targetIndex, out int direction)
        {
            int edge = -1;
            direction = -1;
            if (!AreNeighbors(originIndex, targetIndex))
            {
                return edge;
            }
            var dir = neighborDirectionMap[originIndex][targetIndex];
            switch (dir)
            {
                case 0:
                    direction = 3;
                    return targetIndex;
                case 1:
                    direction = 4;
                    return targetIndex;
                case 5:
                    direction = 2;
                    return targetIndex;
                case 2:
                    direction = 2;
                    return originIndex;
                case 3:
                    direction = 3;
                    return originIndex;
                case 4:
                    direction = 4;
                    return originIndex;
            }
            return edge;
        }

        /// <summary>
        /// Returns true as soon as one neighbour of index that also appears in Indices has no
        /// blocking edge toward index. Returns false when no neighbour is in Indices or every such
        /// edge is blocked.
        /// </summary>
        public bool HaveNoBlockEdgeNeighbor(int index, IList<int> Indices)
        {
            bool isNoEdgeneigbor = false;
            var neigbors = GetNeighborIndices(index);
            List<int> checkInIndices = new List<int>();
            foreach (int neighberIndex in neigbors)
            {
                if (Indices.Contains(neighberIndex))
                {
                    checkInIndices.Add(neighberIndex);

                }

            }
            foreach (int neighberIndex in checkInIndices)
            {
                if (!HaveBlockEdge(index, neighberIndex))
                {
                    isNoEdgeneigbor = true;
                    break;
                }
            }
            return isNoEdgeneigbor;
        }

        /// <summary>
        /// Finds the cell that owns the shared edge, then reads that cell's block-edge value from
        /// the current level at (gridX, gridY + scrollOffset). It tests one bit per side: 1 for
        /// side 2, 2 for side 3, 4 for side 4, so a value of 5 blocks sides 2 and 4 but not 3.
        /// Non-neighbours give false.
        /// </summary>
        public bool HaveBlockEdge(int index, int neighber)
        {
            bool haveBlock = false;
            int direction;
            int targetIndex = FindBlockEdgeNeighbor(index, neighber, out direction);
            if (targetIndex != -1)
            {
                int gridX = GetGridX(targetIndex);
                int gridY = GetGridY(targetIndex) + scrollOffset;
                // int.Parse throws if the level returns text that is not an integer.
                int blockInt = int.Parse(TorreDor.ModelInstance.Instance.levelListService.level.GetFromBlockEdge(gridX, gridY));
                switch (direction)
                {
                    case 2:
                        if ((blockInt & 1) > 0)
                        {
                            haveBlock = true;
                        }
                        break;
                    case 3:
                        if ((blockInt & 2) > 0)
                        {
                            haveBlock = true;
                        }
                        break;
                    case 4:
                        if ((blockInt & 4) > 0)
                        {
                            haveBlock = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            return haveBlock;
        }

        /// <summary>
        /// Reads go through GetItemAt, so swapping with an empty cell writes the shared empty
        /// entity, not null, into the other cell, and GetItemsAt will then list it there.
        /// </summary>
        public void SwapItems(LayerId layerId, int indexA, int indexB)
        {
            var itemA = GetItemAt(layerId, indexA);
            var itemB = GetItemAt(layerId, indexB);
            SetItemAt(layerId, itemA, indexB);
            SetItemAt(layerId, itemB, indexA);
        }

        // layer 2
        public int GetGridX(int index)
        {
            // A negative index leaves a negative remainder; adding width wraps it, so with width
            // 3, index -1 gives column 2.
            int gridX = index % width;
            if (gridX < 0)
            {
                gridX += width;
            }
            return Mathf.Abs(gridX);
        }

        public int GetGridY(int index)
        {
            // Floor division, so negative indices map to negative rows: with width 3, index -1 is
            // row -1.
            return Mathf.FloorToInt((float)index / (float)width);
        }

        public float GetRealScreenX(float x)
        {
            // width / -2 is integer division rounded toward zero, so width 7 shifts by -3 (columns
            // -3..3) and width 8 by -4 (columns -4..3).
            return x + ((width / -2));
        }

        public float GetScreenX(float x)
        {
            // Same shift as GetRealScreenX but applied to the magnitude of x, so a negative column
            // lands where the matching positive one does.
            return Mathf.Abs(x) + ((width / -2));
        }

        /// <summary>
        /// x may be fractional while an item moves between columns. The whole column's parity lifts
        /// odd columns half a row, and the fractional part blends toward the next column's height.
        /// With height 8, (y 2, x 0) gives 1, (y 2, x 1) gives 1.5, and (y 2, x 0.5) gives 1.25.
        /// Larger rows come out lower because the sum is negated.
        /// </summary>
        public float GetScreenY(float y, float x)
        {
            float result = y;
            int intX = Mathf.FloorToInt(x);
            float decX = x % 1f * -0.5f;
            if (intX % 2 != 0)
            {
                decX = -decX;
                result += -0.5f;
            }
            result += (decX);
            return -(result + (height / -2)) + SCREEN_Y_OFFSET;
        }

        /// <summary>
        /// Offsets in screen units match GetScreenY's half-row stagger: north or south moves one
        /// unit, diagonals one column and half a unit. NONE or any other code returns an unchanged
        /// copy of startPos.
        /// </summary>
        public Vector2 GetScreenPosOfDirection(Vector2 startPos, int direction)
        {
            Vector2 pos = new Vector2();
            pos.x = startPos.x;
            pos.y = startPos.y;
            if (BoardNeighbors.NONE != direction)
            {
                if (BoardNeighbors.NORTH == direction)
                {
                    pos.y++;
                }
                else if (BoardNeighbors.NORTH_EAST == direction)
                {
                    pos.x++;
                    pos.y += 0.5f;
                }
                else if (BoardNeighbors.SOUTH_EAST == direction)
                {
                    pos.x++;
                    pos.y -= 0.5f;
                }
                else if (BoardNeighbors.SOUTH == direction)
                {
                    pos.y--;
                }
                else if (BoardNeighbors.SOUTH_WEST == direction)
                {
                    pos.x--;
                    pos.y -= 0.5f;
                }
                else if (BoardNeighbors.NORTH_WEST == direction)
                {
                    pos.x--;
                    pos.y += 0.5f;
                }
            }
            return pos;
        }

        /// <summary>
        /// Euclidean distance after lowering even columns by half a row in grid space, the same
        /// stagger GetScreenY draws. With width 3, indices 0 and 1 give dx -1 and dy 0.5, so about
        /// 1.118.
        /// </summary>
        public float GetDistance(int indexFrom, int indexTo)
        {
            float fromX = GetGridX(indexFrom);
            float fromY = GetGridY(indexFrom);
            fromY = (int)fromX % 2 == 0 ? fromY + 0.5f : fromY;


            float toX = GetGridX(indexTo);
            float toY = GetGridY(indexTo);
            toY = (int)toX % 2 == 0 ? toY + 0.5f : toY;

            var dx = fromX - toX;
            var dy = fromY - toY;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Returns 0 for a negative origin or a non-neighbour target as well as for a real
        /// direction 0, so callers cannot tell these apart.
        /// </summary>
        public int GetDirection(int origin, int target)
        {
            int result = 0;
            if (origin >= 0)
            {
                IDictionary<int, int> toNeighbors = neighborDirectionMap[origin];
                if (toNeighbors.ContainsKey(target))
                {
                    result = toNeighbors[target];
                }
            }
            return result;
        }

        public Vector2 GetScreenPos(int index)
        {
            int gridX = GetGridX(index);
            int gridY = GetGridY(index);
            float screenX = GetScreenX(gridX);
            float screenY = GetScreenY(gridY, gridX);
            return new Vector2(screenX, screenY);
        }

        /// <summary>
        /// Same bounds and null handling as GetItemAt, but on a list the caller already fetched.
        /// </summary>
        Entity GetValidItem(int index, IList<Entity> items)
        {
            if (index >= 0 && index < items.Count)
            {
                return items[index] ?? _nonItem;
            }
            return _nonItem;
        }

        public int FindFirstItemIndexWithComponent(LayerId layerId, int cid)
        {
            for (var i = 0; i < count; i++)
            {
                if (GetItemAt(layerId, i).HasComponent(cid))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each cell is checked on Covers, then Items, then Fields, stopping at the first layer
        /// whose item type is a key of types, so an index joins at most one list. Every key's list
        /// must already exist, since a match calls Add on it.
        /// </summary>
        public void FindIndicesByTypes(Dictionary<ItemTypeId, List<int>> types)
        {
            for (var i = 0; i < count; i++)
            {

                if (!GetIndexIfTypeAtLayer(LayerId.Covers, i, types))
                {
                    if (!GetIndexIfTypeAtLayer(LayerId.Items, i, types))
                    {
                        GetIndexIfTypeAtLayer(LayerId.Fields, i, types);
                    }
                }
            }
        }

        /// <summary>
        /// Same Covers, Items, Fields priority as above; matches are appended to result, which is
        /// not cleared first.
        /// </summary>
        public void FindIndicesByTypes(List<ItemTypeId> types, List<int> result)
        {
            for (var i = 0; i < count; i++)
            {

                if (!GetIndexIfTypeAtLayer(LayerId.Covers, i, types, result))
                {
                    if (!GetIndexIfTypeAtLayer(LayerId.Items, i, types, result))
                    {
                        GetIndexIfTypeAtLayer(LayerId.Fields, i, types, result);
                    }
                }
            }
        }

        bool GetIndexIfTypeAtLayer(LayerId layerId, int index, List<ItemTypeId> types, List<int> result)
        {
            IList<Entity> items = GetItemsOn(layerId);
            var type = GetValidItem(index, items).GetComponent<ItemType>(CId.ItemType);
            if (type != null && types.Contains(type.id))
            {
                result.Add(index);
                return true;
            }
            return false;
        }

        bool GetIndexIfTypeAtLayer(LayerId layerId, int index, Dictionary<ItemTypeId, List<int>> types)
        {
            IList<Entity> items = GetItemsOn(layerId);
            var type = GetValidItem(index, items).GetComponent<ItemType>(CId.ItemType);
            if (type != null)
            {
                foreach (var typeKey in types.Keys)
                {
                    if (typeKey == type.id)
                    {
                        types[typeKey].Add(index);
                        return true;
                    }
                }
            }
            return false;
        }

        bool GetIndexIfColorAtLayer(LayerId layerId, int index, List<ColorId> colors, List<int> result)
        {
            IList<Entity> items = GetItemsOn(layerId);
            var item = GetValidItem(index, items);
            var color = item.GetComponent<ItemColor>(CId.ItemColor);
            if (color != null && colors.Contains(color.id))
            {
                result.Add(index);
                return true;
            }
            return false;
        }

        public void FindIndicesByColors(List<ColorId> colors, List<int> result)
        {
            // Only the Items layer is checked, and result is appended to, not cleared.
            for (var i = 0; i < count; i++)
            {
                GetIndexIfColorAtLayer(LayerId.Items, i, colors, result);
            }
        }

        public List<int> FindItemIndicesWithComponent(LayerId layerId, int cid)
        {
            List<int> result = new List<int>();
            for (var i = 0; i < count; i++)
            {
                if (GetItemAt(layerId, i).HasComponent(cid))
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// Results of FindItemIndicesWithComponent, keyed by component id alone; Init empties it.
        /// </summary>
        Dictionary<int, List<int>> _fixedItemList = new Dictionary<int, List<int>>();
        /// <summary>
        /// The first call for a cid fixes the cached list, including which layer was scanned. Later
        /// calls return that same list object whatever layer they pass, and board changes are not
        /// reflected, until the entry is cleared.
        /// </summary>
        public List<int> FindFixedItemListWithComponent(LayerId layerId, int cid)
        {
            if (!_fixedItemList.ContainsKey(cid))
            {
                List<int> boardPositionIndexs = this.FindItemIndicesWithComponent(layerId, cid);
                _fixedItemList[cid] = boardPositionIndexs;
            }
            return _fixedItemList[cid];
        }

        /// <summary>
        /// Both removal methods ignore layerId, matching the cid-only key; the next Find call
        /// rescans.
        /// </summary>
        public void ClearFixedItemListWithComponent(LayerId layerId,  int cid)
        {
            if (_fixedItemList.ContainsKey(cid))
            {
                _fixedItemList.Remove(cid);
            }
        }

        public void RemvoeFixedItemListWithComponent(LayerId layerId, int cid)
        {
            if (_fixedItemList.ContainsKey(cid))
            {
                _fixedItemList.Remove(cid);
            }
        }

        /// <summary>
        /// Lazy iterator: cells are read while the caller enumerates, so board changes made during
        /// enumeration are seen.
        /// </summary>
        public IEnumerable<Entity> FindItemsWithComponent(LayerId layerId, int cid)
        {
            for (var i = 0; i < count; i++)
            {
                var item = GetItemAt(layerId, i);
                if (item.HasComponent(cid))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Returns null when no cell matches, unlike the single-cell getters.
        /// </summary>
        public Entity FindFirstItemWithComponent(LayerId layerId, int cid)
        {
            for (var i = 0; i < count; i++)
            {
                var item = GetItemAt(layerId, i);
                if (item.HasComponent(cid))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// num is the number of entries wanted, and the only component tested is CId.Boss.
        /// Candidates are drawn at random, without replacement, from allNormalGemIndices. A cell
        /// counts only if its Covers item has no type or type Empty, and Boss items are not taken.
        /// Fewer than num entries come back if candidates run out. With num 0 or less it returns at
        /// the first uncovered cell, holding that cell or nothing.
        /// </summary>
        public Dictionary<int, Entity> FindRandomItemWithComponent(LayerId layerId, int num)
        {

            Dictionary<int, Entity> result = new Dictionary<int, Entity>();
            if (allNormalGemIndices.Count > 0)
            {
                List<int> tempIndices = new List<int>();
                tempIndices.AddRange(allNormalGemIndices);
                while (tempIndices.Count > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, tempIndices.Count);
                    ItemType coverComponent = GetItemAt(LayerId.Covers, tempIndices[randomIndex]).GetComponent<ItemType>(CId.ItemType);
                    if (coverComponent == null || coverComponent.id == ItemTypeId.Empty)
                    {
                        var item = GetItemAt(layerId, tempIndices[randomIndex]);
                        if (!item.HasComponent(CId.Boss))
                        {
                            //must create alot of gems for special combination
                            result[tempIndices[randomIndex]] = GetItemAt(layerId, tempIndices[randomIndex]);
                        }
                        if (result.Keys.Count >= num)
                        {
                            return result;
                        }
                    }
                    // Removed whether or not it was taken, so each candidate is tried once.
                    tempIndices.RemoveAt(randomIndex);
                }
            }
            return result;
        }

        /// <summary>
        /// An item must have every id in cids, not just one.
        /// </summary>
        public List<Entity> FindItemListWithComponent(LayerId layerId, List<int> cids)
        {
            List<Entity> result = new List<Entity>();
            for (var i = 0; i < count; i++)
            {
                var item = GetItemAt(layerId, i);
                if (item.HasComponents(cids.ToArray()))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Scans the Items layer across the row containing index (index / width) and keeps items
        /// with Hitpoints.
        /// </summary>
        public List<Entity> FindItemsAtSameRow(int index)
        {
            List<Entity> result = new List<Entity>();
            int rowStart = (index / width) * width;
            int rowEnd = rowStart + width;
            for (int ii = rowStart; ii < rowEnd; ii++)
            {
                var item = GetItemAt(LayerId.Items, ii);
                if (item != null && item.HasComponent(CId.Hitpoints))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public List<Entity> FindItemsAtSameColumn(int index)
        {
            return null;
        }

        /// <summary>
        /// Returns the first cell where no layer holds a SwapBlocking item and some layer holds a
        /// colored item that is not Climbing. Returns 0 when no cell qualifies, the same value as
        /// when cell 0 qualifies.
        /// </summary>
        public int FindFirstCanPlaceSpecial()
        {
            for (var i = 0; i < count; i++)
            {
                var items = GetItemsAt(i);
                bool hasSwapBlock = false;
                bool hasColorItem = false;
                foreach (var item in items)
                {
                    hasSwapBlock |= item.HasComponent(CId.SwapBlocking);
                    hasColorItem |= item.HasComponent(CId.ItemColor) && !item.HasComponent(CId.Climbing);
                }
                if (!hasSwapBlock && hasColorItem)
                {
                    return i;
                }
            }
            return 0;
        }

        public bool IsOnBoard(int index)
        {
            // A cell counts as on the board when its Fields entry has a ViewComponent.
            var groundView = GetItemAt(LayerId.Fields, index).GetComponent<ViewComponent>(CId.ViewComponent);
            if (groundView != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks from start along direction through GetNeighborIndex until it returns -1; the start
        /// cell is tested only when startItemCanBlock is true. At the first Items entity with
        /// BlockShootingAndExplosions, it returns that entity's stored BoardPosition index, or -1
        /// if it has none. -1 also means no blocker.
        /// </summary>
        public int BlockIndexOnDirection(int start, int direction, bool startItemCanBlock = false)
        {

            for (int i = start; i >= 0; i = GetNeighborIndex(i, direction))
            {
                if (i != start || startItemCanBlock)
                {
                    var item = GetItemAt(LayerId.Items, i);
                    if (item.HasComponent(CId.BlockShootingAndExplosions))
                    {
                        var boardPos = item.GetComponent<BoardPosition>(CId.BoardPosition);
                        if (boardPos != null)
                        {
                            return boardPos.index;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Records every cell on the walk, start included, with direction, but keeps the direction
        /// already stored for a cell reached earlier. The blocking cell is recorded before the walk
        /// stops, and the start cell can stop it only when startItemCanBlock is true.
        /// </summary>
        public void CollectInDirection(int start, int direction, Dictionary<int, int> dir_indices, bool startItemCanBlock = false)
        {
            for (int i = start; i >= 0; i = GetNeighborIndex(i, direction))
            {
                if (!dir_indices.ContainsKey(i))
                {
                    dir_indices[i] = direction;
                }
                if (i != start || startItemCanBlock)
                {
                    var item = GetItemAt(LayerId.Items, i);
                    if (item.HasComponent(CId.BlockShootingAndExplosions))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk with no blocking check, so it always continues until GetNeighborIndex returns
        /// -1.
        /// </summary>
        public void CollectInDirectionWithoutBlock(int start, int direction, Dictionary<int, int> dir_indices, bool startItemCanBlock = false)
        {
            for (int i = start; i >= 0; i = GetNeighborIndex(i, direction))
            {
                if (!dir_indices.ContainsKey(i))
                {
                    dir_indices[i] = direction;
                }
            }
        }

        /// <summary>
        /// Adds dir when a blocker lies ahead of startIndex, counting the start cell itself. Adds
        /// the opposite direction when a blocker lies behind, not counting the start cell. Either,
        /// both or neither may be added.
        /// </summary>
        public void AddBlockDirs(int startIndex, int dir, List<int> blockDirs)
        {
            int blockIndex = BlockIndexOnDirection(startIndex, dir,true);
            if (blockIndex >= 0)
            {
                blockDirs.Add(dir);

                var item = GetItemAt(LayerId.Items, blockIndex);
            }
            blockIndex = BlockIndexOnDirection(startIndex, BoardNeighbors.OPPOSITE_OF(dir),false);
            if (blockIndex >= 0)
            {
                blockDirs.Add(BoardNeighbors.OPPOSITE_OF(dir));
            }
        }

        /// <summary>
        /// Only the Items layer is checked; a missing ItemType and type Empty both count as empty.
        /// </summary>
        public bool IsEmpty(int index)
        {
            var itemType = GetItemAt(LayerId.Items, index).GetComponent<ItemType>(CId.ItemType);
            if (itemType == null)
            {
                return true;
            }
            if (itemType.id == ItemTypeId.Empty)
            {
                return true;
            }
            return false;
        }

        public bool IsStopDestroying(int index)
        {
            // True when any layer's occupant of the cell has DestroyStopping.
            var items = GetItemsAt(index);
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].HasComponent(CId.DestroyStopping))
                    return true;
            }
            return false;
        }

        public bool IsNoChangeColor(int index)
        {
            if (GetItemAt(LayerId.Items, index).HasComponent(CId.NoChangeColor))
                return true;
            return false;
        }
    }
}
