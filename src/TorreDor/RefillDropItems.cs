/*
 * Turns one incoming item into a drop item when the level still needs a drop type and none of that
 * type is on the board. It acts only while dropping.shouldSpawn is set. It picks a random needed
 * type and a random unblocked enter-field item, re-initialises that item as the drop, and clears
 * shouldSpawn on success. At most one drop item is created per execution.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor
{
    public class RefillDropItems : Command
    {
        // Constants -------

        private static ItemTypeId[] _dropItemTypes = { ItemTypeId.Drop1, ItemTypeId.Drop2, ItemTypeId.Drop3 };

        // Injects -------

        [Inject]
        public IDropping dropping { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public IRound round { get; set; }
        
        [Inject]
        public IObjectives objectives { get; set; }
        
        [Inject]
        public IItemFactory itemFactor { get; set; }
        
        [Inject]
        public IItemHelper itemHelper { get; set; }
        
        // Private vars -------

        private IList<int> _enterFields;

        // Methods -------

        public override void Execute()
        {
            if (!dropping.shouldSpawn)
            {
                return;
            }

            _enterFields?.Clear();
            _enterFields = itemHelper.GetIndices(ItemTypeId.EnterField);
            
            // Without enter fields no cell could receive a drop, so the needed types are not
            // checked.
            if (_enterFields.Count == 0)
            {
                return;
            }

            IList<ItemTypeId> needed = new List<ItemTypeId>();

            for (int i = 0; i < _dropItemTypes.Length; i++)
            {
                ItemTypeId typeId = _dropItemTypes[i];

                // A type is needed when the level has a condition for it, the target (level value
                // plus round extra) is above the collected count, and none is on the board.
                // Example: target 3, extra 1, collected 2 and zero on board make it needed.
                if (level.typeWinningConditions.ContainsKey(typeId) &&
                    level.typeWinningConditions[typeId] + round.GetExtraWinningCondition(typeId) > objectives.GetTypeCount(typeId) &&
                    itemHelper.AmountOnBoard(typeId) == 0)
                {
                    needed.Add(typeId);
                }
            }

            if (needed.Count > 0)
            {
                Entity itemToReplace = GetItemToReplace();
                
                if (itemToReplace != null)
                {
                    ItemTypeId typeId = needed.Random();
                    
                    BoardPosition pos = itemToReplace.GetComponent<BoardPosition>(CId.BoardPosition);
                    // Moving is read before InitDroppingItem and added back after it, so the
                    // replaced item keeps the Moving data it had.
                    Moving moving = itemToReplace.GetComponent<Moving>(CId.Moving);
                    itemFactor.InitDroppingItem(itemToReplace, pos.index, typeId);
                    itemToReplace.AddComponent(CId.Moving, moving);

                    itemToReplace.EnsureComponent<ItemEvents>(CId.ItemEvents).events.Add(new ItemEvents.Event { id = ItemEventId.Spawning });
                    
                    // The flag is cleared only on success. If no item could be replaced,
                    // shouldSpawn stays set and the next execution tries again.
                    dropping.shouldSpawn = false;
                    
                    return;
                }
                
                Log.Info("Could not find item to be replace with droppable");
            }
        }

        
        /// <summary>
        /// Candidates are enter-field cells that itemHelper does not report as blocked and whose
        /// item has a BoardPosition. Returns null when there are none, which makes Execute log and
        /// leave the spawn pending.
        /// </summary>
        private Entity GetItemToReplace()
            {
            Entity  item = null;
                var  items = new List<Entity>();

                for (int i = 0, count = _enterFields.Count;  i < count;  i++)
                {
                    int index = _enterFields[i];

                    if (!itemHelper.IsBlocked(index))
                    {
                        Entity  entity = board.GetItemAt(LayerId.Items, index);

                        if (entity.HasComponent(CId.BoardPosition))
                        {
                            items.Add(entity);
                        }
                    }
                }

                if (items.Count > 0)
                {
                    item = items.Random();
                }

                return  (item);
            }
    }
}
