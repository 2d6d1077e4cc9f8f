/*
 * Pulls items of the activated item's color onto cells that carry the Magnetic component, starting
 * at the activated cell and spreading outward. Execute reads the color. MoveItems then takes every
 * swappable item of that color as a source and finds up to the same number of target cells by a
 * breadth-first search through Magnetic neighbors. When the connected region is too small, it
 * falls back to farther Magnetic cells ring by ring. Cells that already hold the color are dropped
 * from both lists, and each remaining source is paired with a target in list order before Execute
 * enters the RenderMagneto phase.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class BoostActivateMagnetoCompanion : BoostActivateCompanion
    {
        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IEntityCache repo { get; set; }

        [Inject]
        public ICurrentMove currentMove { get; set; }

        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScoreItem { get; set; }


        [Inject]
        public IItemHelper itemHelper { get; set; }

        public override void Execute()
        {
            // Both guards must pass; an unswappable or colorless activated item leaves the board,
            // the current move and the phase untouched.
            if (itemHelper.IsSwappable(activatedIndex))
            {
                var activateColorId = GetColorId(activatedIndex);
                if (activateColorId != ColorId.None)
                {
                    MoveItems(activateColorId);
                    // Origin and target both become the activated cell, and this is set only after
                    // MoveItems has dispatched every move.
                    currentMove.origin = currentMove.target = activatedIndex;
                    ActivatedCompanion();
                    phases.Enter(PhaseType.RenderMagneto);
                }
            }
        }

        private void MoveItems(ColorId colorId)
        {
            // Holds every swappable index whose color matches, in board index order, with the
            // activated cell among them.
            IList<int> magneticIndices = CollectMagneticIndices(colorId);
            int magnetsCount = magneticIndices.Count;
            List<int> usableIndices = new List<int>();

            // First pass collects targets connected to the activated cell, capped at magnetsCount,
            // so usableIndices never outnumbers magneticIndices.
            FindUsableIndices(magnetsCount, activatedIndex, usableIndices);

            if (usableIndices.Count < magnetsCount)
            {
                // Candidates come from the rings around the activated cell. Each one not already
                // claimed seeds another connected search, and the loop ends once enough targets
                // exist or candidates run out, so there can be fewer targets than sources.
                var overflowQueue = GetOverflowNeighbors(magnetsCount, activatedIndex, usableIndices);
                while (usableIndices.Count < magnetsCount && overflowQueue.Count > 0)
                {
                    var overflowIndex = overflowQueue.Dequeue();
                    if (!usableIndices.Contains(overflowIndex))
                    {
                        FindUsableIndices(magnetsCount, overflowIndex, usableIndices);
                    }
                }
            }

            // Must run before pairing: a target that already holds the color needs no move, and
            // removing it from both lists keeps the two lists aligned.
            RemoveUsableMagnetics(usableIndices, magneticIndices);

            // Pairs by position. For example, sources {12, 20} and targets {6, 7} send 12 to 6 and
            // 20 to 7; sources beyond the target count stay where they are.
            for (int i = 0; i < usableIndices.Count; ++i)
            {
                MoveMagneticItem(magneticIndices[i], usableIndices[i]);
            }
        }

        private void RemoveUsableMagnetics(IList<int> usableIndices, IList<int> magneticIndices)
        {
            // Walks backwards so removing the current entry does not shift entries still to be
            // visited. Example: sources {5, 12, 20} and targets {5, 6, 7} become {12, 20} and {6,
            // 7}.
            for (int i = usableIndices.Count - 1; i >= 0; i--)
            {
                int index = usableIndices[i];
                if (magneticIndices.Contains(index))
                {
                    magneticIndices.Remove(index);
                    usableIndices.Remove(index);
                }
            }
        }

        /// <summary>
        /// Appends startIndex without checking it, then searches breadth-first through swappable
        /// Magnetic neighbors not yet listed, stopping when the list reaches maxCount. Callers pass
        /// only a start that is not yet listed, and only while the list is below maxCount.
        /// </summary>
        private void FindUsableIndices(int maxCount, int startIndex, IList<int> usableIndices)
        {
            usableIndices.Add(startIndex);
            Queue<int> searchQueue = new Queue<int>();
            searchQueue.Enqueue(startIndex);
            while (searchQueue.Count > 0 && usableIndices.Count < maxCount)
            {
                var currentIndex = searchQueue.Dequeue();
                foreach (var neighborIndex in board.GetNeighborIndices(currentIndex))
                {
                    if (itemHelper.IsSwappable(neighborIndex) && IsMagnetic(neighborIndex) && !usableIndices.Contains(neighborIndex))
                    {
                        usableIndices.Add(neighborIndex);
                        // Stopping here also ends the outer loop, whose condition rechecks the
                        // count.
                        if (usableIndices.Count == maxCount) break;
                        searchQueue.Enqueue(neighborIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the rings for an unlimited radius in the order the board returns them, queueing
        /// swappable Magnetic cells not already targeted. It stops as soon as amount candidates are
        /// queued.
        /// </summary>
        private Queue<int> GetOverflowNeighbors(int amount, int startIndex, IList<int> usableIndices)
        {
            var queue = new Queue<int>();

            IList<IList<int>> neighborRings = board.GetNeighborIndicesInRadius(startIndex, int.MaxValue);
            for (int i = 0; i < neighborRings.Count; ++i)
            {
                var ring = neighborRings[i];
                for (int j = 0; j < ring.Count; ++j)
                {
                    var index = ring[j];
                    if (itemHelper.IsSwappable(index) && IsMagnetic(index) && !usableIndices.Contains(index))
                    {
                        queue.Enqueue(index);
                        if (queue.Count >= amount) return queue;
                    }
                }
            }

            return queue;
        }

        private void MoveMagneticItem(int magneticIndex, int neighborIndex)
        {
            // The target cell's current item is removed and scored first, with no replacement
            // spawned, so the incoming item has the cell to itself.
            Entity item = board.GetItemAt(LayerId.Items, neighborIndex);

            removeAndScoreItem.Dispatch(item, new RemoveAndScoreItem.Options() 
            { 
                removeView = true,
                spawnItem = false 
            });

            Entity magneticItem = board.GetItemAt(LayerId.Items, magneticIndex);

            moveItemTo.Dispatch(magneticItem, neighborIndex, settings.magnetoCompanionAnimationDuration, false);

            // The source cell gets a fresh empty item, so its Items layer no longer refers to the
            // entity being moved.
            var emptyItem = repo.CreateEntity();
            itemFactory.InitEmptyItem(emptyItem, magneticIndex, LayerId.Items);
            board.SetItemAt(LayerId.Items, emptyItem, magneticIndex, false);
        }

        private IList<int> CollectMagneticIndices(ColorId colorId)
        {
            var indices = new List<int>();

            for (int i = 0; i < board.count; i++)
            {
                if (itemHelper.IsSwappable(i))
                {
                    if (GetColorId(i) == colorId)
                    {
                        indices.Add(i);
                    }
                }
            }

            return indices;
        }

        private bool IsMagnetic(int index)
        {
            var item = board.GetItemAt(LayerId.Items, index);
            return item.HasComponent(CId.Magnetic);
        }

        private ColorId GetColorId(int index)
        {
            var itemColor = board.GetItemAt(LayerId.Items, index).GetComponent<ItemColor>(CId.ItemColor);
            // Items without an ItemColor component count as ColorId.None, which Execute treats as
            // nothing to pull.
            return itemColor == null ? ColorId.None : itemColor.id;
        }
    }
}
