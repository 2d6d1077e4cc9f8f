/*
 * Contract for the game board. Cells are addressed by a single int index, and each cell maps
 * LayerId to one Entity, as GetItemLayerMap shows. Init(w, h) sets the dimensions, and grid
 * coordinates, screen positions, neighbors, directions and distances are all asked for by index.
 * On top of that sit queries that scan a layer for entities with an int component id, walk in a
 * direction until a block, and collect indices by item type or color.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using Alsanor.Foundation.Json;
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public interface IBoard
    {
        int width { get; }
        int height { get; }
        int count { get; }
        /// <summary>
        /// scrollOffset is the only settable size-like value; width, height and count are
        /// read-only.
        /// </summary>
        int scrollOffset { get; set; }
        IList<int> allIndices { get; }
        IList<int> allNormalGemIndices { get; }

        IList<int> allIndicesByScreenPositionBottomRightToTop { get; }
        IList<int> allIndicesByScreenPositionBottomLeftToTop { get; }

        /// <summary>
        /// Per-cell tables, one dictionary or list per index, with setters so they can be assigned
        /// from outside the board.
        /// </summary>
        IList<IDictionary<int, int>> neighborDirectionMap { get; set; }
        IList<IDictionary<int, int>> directionNeighborMap { get; set; }
        IList<IList<int>> neighborsIndices { get; set; }

        void Init(int w, int h);
        bool IsInvisible(int index);
        bool IsOnBoard(int index);
        int GetIndex(int x, int y);
        /// <summary>
        /// isCheck is optional and false by default.
        /// </summary>
        void SetItemAt(LayerId layerId, Entity item, int index, bool isCheck = false);
        Entity GetItemAt(LayerId layerId, int index);
        IList<Entity> GetItemsAt(int index);
        IDictionary<LayerId, Entity> GetItemLayerMap(int index);
        Entity RemoveItem(LayerId layerId, int index);
        Entity GetNeighbor(LayerId layerId, int index, int dir);
        int GetNeighborIndex(int index, int dir);
        IList<int> GetNeighborIndices(int index);
        /// <summary>
        /// Results come as a list of index lists; the overload below starts from several cells at
        /// once.
        /// </summary>
        IList<IList<int>> GetNeighborIndicesInRadius(int startIndex, int radius);
        IList<IList<int>> GetNeighborIndicesInRadius(IList<int> startIndices, int radius);
        void SwapItems(LayerId layerId, int indexA, int indexB);
        bool AreNeighbors(int originIndex, int targetIndex);
        /// <summary>
        /// Returns an index and also reports a direction through the out parameter, so callers
        /// receive both results from one call.
        /// </summary>
        int FindBlockEdgeNeighbor(int originIndex, int targetIndex, out int direction);
        bool HaveBlockEdge(int index, int neighber);

        bool HaveNoBlockEdgeNeighbor(int index, IList<int> Indices);
        int GetGridX(int index);
        int GetGridY(int index);
        float GetScreenX(float x);
        /// <summary>
        /// Screen Y takes x as well, so a cell's vertical screen position can depend on its column
        /// and not only its row.
        /// </summary>
        float GetScreenY(float y, float x);
        float GetDistance(int indexFrom, int indexTo);
        int GetDirection(int origin, int target);
        Vector2 GetScreenPos(int index);

        /// <summary>
        /// Index-returning and Entity-returning forms of the same component search follow; cid is
        /// an int component id.
        /// </summary>
        List<int> FindItemIndicesWithComponent(LayerId layerId, int cid);
        int FindFirstItemIndexWithComponent(LayerId layerId, int cid);

        IEnumerable<Entity> FindItemsWithComponent(LayerId layerId, int cid);
        Entity FindFirstItemWithComponent(LayerId layerId, int cid);

        /// <summary>
        /// Unlike its neighbors it takes no component id, only num, and returns an int-to-Entity
        /// dictionary.
        /// </summary>
        Dictionary<int,Entity> FindRandomItemWithComponent(LayerId layerId, int num);
        List<Entity> FindItemListWithComponent(LayerId layerId,List<int> cids);
        List<Entity> FindItemsAtSameRow(int index);
        List<Entity> FindItemsAtSameColumn(int index);

        int FindFirstCanPlaceSpecial();

        /// <summary>
        /// startItemCanBlock is optional and false by default.
        /// </summary>
        int BlockIndexOnDirection(int start, int direction,bool startItemCanBlock = false);


        /// <summary>
        /// Fills the caller's dictionary rather than returning one, so several directions can be
        /// gathered into the same map; the WithoutBlock variant has the same signature.
        /// </summary>
        void CollectInDirection(int start, int direction, Dictionary<int, int> indices,bool startItemCanBlock = false);
        void CollectInDirectionWithoutBlock(int start, int direction, Dictionary<int, int> indices,bool startItemCanBlock = false);

        void AddBlockDirs(int startIndex, int dir, List<int> blockDirs);

        /// <summary>
        /// The first overload appends to a caller-supplied list; the second has no separate result
        /// argument, so its results must land in the passed dictionary's lists.
        /// </summary>
        void FindIndicesByTypes(List<ItemTypeId> types, List<int> result);
        void FindIndicesByTypes(Dictionary<ItemTypeId,List<int>> types);
        void FindIndicesByColors(List<ColorId> colors, List<int> result);

        bool IsEmpty(int index);

        #region 发光Item相关
        /// <summary>
        /// The fixed-list trio is keyed by the same layer and component id pair.
        /// </summary>
        List<int> FindFixedItemListWithComponent(LayerId layerId, int cid);
        void ClearFixedItemListWithComponent(LayerId layerId, int cid);

        void RemvoeFixedItemListWithComponent(LayerId layerId, int cid);
        #endregion
        #region 箭头转向相关
        Vector2 GetScreenPosOfDirection(Vector2 startScreenPos, int direction);
        #endregion
        bool IsStopDestroying(int index);
        bool IsNoChangeColor(int index);
    }

}
