/*
 * Turns one freshly entering item into a treasure box drop when the dropping state asks for it.
 * Execute stops early unless the flag is set, the board has treasure enter fields and none of the
 * three box drop kinds is already present. It then takes a random unblocked enter-field item from
 * GetItemToReplace. That item is reinitialised as a box drop whose id and item type come from the
 * current level index and the treasure spawn list.
 */
using Entitas;
using strange.extensions.command.impl;
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
    public class RefillTreasureDropItems : Command
    {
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
        [Inject]
        public ILevelList levelList { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public ITreasureSpawnList treasureSpawnList { get; set; }

        /// <summary>
        /// Execute fills _enterFields from the board before GetItemToReplace reads it.
        /// </summary>
        private IList<int> _enterFields;

        public override void Execute()
        {
            if (!dropping.shouldSpawnTreasure)
            {
                return;
            }

            if (_enterFields != null)
            {
                _enterFields.Clear();
            }
            _enterFields = itemHelper.GetIndices(ItemTypeId.TreasureEnterField);
            if (_enterFields.Count == 0)
            {
                return;
            }
            // A new box drop spawns only while no drop of any of the three kinds is on the board.
            if (itemHelper.AmountOnBoard(ItemTypeId.TreasureBoxDrop1) > 0 || itemHelper.AmountOnBoard(ItemTypeId.TreasureBoxDrop2) > 0 || itemHelper.AmountOnBoard(ItemTypeId.TreasureBoxDrop3) > 0)
            {
                return;
            }

            // get a random entity
            Entity itemToReplace = GetItemToReplace();

            if (itemToReplace != null)
            {
                
                // box index
                int index = treasureSpawnList.GetBoxIndex(levelList.currentLevelIndex + 1, levelList);
                int boxID = TreasureBoxConstants.GetBoxID(levelList.currentLevelIndex, index);
                ItemTypeId itemTypeId = TreasureBoxConstants.treasureItemTypeID[index];

                BoardPosition position = itemToReplace.GetComponent<BoardPosition>(CId.BoardPosition);
                // Moving is read before the factory reinitialises the entity and attached again
                // afterwards, so the drop keeps the replaced item's motion.
                Moving moving = itemToReplace.GetComponent<Moving>(CId.Moving);

                var field = board.GetItemAt(LayerId.Fields, position.index);
                TreasureBox treasureBox = field.GetComponent<TreasureBox>(CId.TreasrureBoxID);

                itemFactor.InitTreasureBoxDroppingItem(itemToReplace, position.index, boxID, itemTypeId);

                
                itemToReplace.AddComponent(CId.Moving, moving);
                ItemEvents itemEvents = itemToReplace.EnsureComponent<ItemEvents>(CId.ItemEvents);
                itemEvents.events.Add(new ItemEvents.Event { id = ItemEventId.Spawning });

                // The flag is cleared only after a replacement, so when no enter field yields a
                // candidate, the next Execute tries again.
                dropping.shouldSpawnTreasure = false;
            }
        }

        /// <summary>
        /// Collects the items on unblocked enter fields that have a BoardPosition and returns one
        /// at random, or null when none qualify.
        /// </summary>
        private Entity GetItemToReplace()
        {
            Entity item = null;
            List<Entity> itemList = new List<Entity>();

            for (int i = 0, count = _enterFields.Count; i < count; i++)
            {
                int index = _enterFields[i];
                if (!itemHelper.IsBlocked(index))
                {
                    Entity tempItem = board.GetItemAt(LayerId.Items, index);

                    if (tempItem.HasComponent(CId.BoardPosition))
                    {
                        itemList.Add(tempItem);
                    }
                }
            }

            if (itemList.Count > 0)
            {
                item = itemList.Random();
            }

            return item;
        }
    }
}
