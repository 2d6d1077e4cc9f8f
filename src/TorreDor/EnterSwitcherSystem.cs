/*
 * Swaps the contents of paired switcher cells, then dispatches the signal that starts item
 * handling. Execute finds field-layer items with Switcher, pairs two cells for each lock colour,
 * and calls SwithItem for each complete pair. SwithItem first clears both cells' entities from the
 * board and tags them with a Switch_in event. It then places each cell's entities at the other
 * cell through SetScreenPosition, which also updates their screen position.
 */
using UnityEngine;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Lambda;
using Alsanor.Utils;

namespace TorreDor 
{
    public class EnterSwitcherSystem : Command {

        [Inject]public IItemHelper itemHelper { get; set;}
        [Inject]public IBoard board { get; set;}
        [Inject]public IRound round { get; set; }
		[Inject]public EnterHandleItemsSignal enterHandleItems { get; set; }
        
        public override void Execute()
        {
            var lockColorItems = board.FindItemsWithComponent(LayerId.Fields, CId.Switcher);
            // There is one slot per lock colour, and -1 means unset. colors holds the first cell
            // found for a colour and colors2 the last one found after it. Colour ids must lie in 0
            // to 5, or the array access throws IndexOutOfRangeException.
            int[]    colors = new int[6];
            int[]    colors2 = new int[6];
            BoardPosition _adsPosition;

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = -1;
                colors2[i] = -1;
            }
            _adsPosition =null;
            foreach (var item in lockColorItems)
            {
                
                _adsPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);

                int itemcolorvalue = (int)item.GetComponent<ItemColor>(CId.Lock_Color).id;
                // For example, switchers of colour 2 at indices 5, 9 and 14 give colors[2] = 5 and
                // colors2[2] = 14, because 9 is overwritten.
                if (colors[itemcolorvalue] == -1)
                {
                    colors[itemcolorvalue] = _adsPosition.index;
                }
                else
                {
                    colors2[itemcolorvalue] = _adsPosition.index;
                }
            }
            int colors_tmp;
            int colors2_tmp;
            colors_tmp = 0;
            colors2_tmp = 0;
            for (int i = 0; i < colors.Length; i++)
            {
                colors_tmp = colors[i];
                colors2_tmp = colors2[i];
                // A colour with a single switcher keeps -1 in colors2 and is not swapped.
                if (colors_tmp >= 0 && colors2_tmp >= 0)
                {
                    SwithItem(colors_tmp,colors2_tmp);
                }
            }
			// Dispatched after all swaps, even when no pair was found.
			enterHandleItems.Dispatch();
        }

        /// <summary>
        /// Acts on every entity at either cell that has a BoardPosition.
        /// </summary>
        private void SwithItem(int indexfrom, int indexto)
        {
            var _lockCells = board.GetItemsAt(indexfrom);

            for (int i = 0; i < _lockCells.Count; i++)
            {
                Entity _colorlock = _lockCells[i];
                if(_colorlock.HasComponent(CId.BoardPosition))
                {
                    BoardPosition _deletePosition = _colorlock.GetComponent<BoardPosition>(CId.BoardPosition);
                    board.SetItemAt(_deletePosition.layerId, null, _deletePosition.index);
                    var itemevents = _colorlock.EnsureComponent<ItemEvents>(CId.ItemEvents);
                    var event1 = new ItemEvents.Event {
                        id = ItemEventId.Switch_in
                    };
                    itemevents.events.Add(event1);
                }
            }

            // Both cells are cleared before anything is placed. Placing first would let the second
            // clearing loop wipe an entity that had just moved into that slot.
            var _lockCells2 = board.GetItemsAt(indexto);
            
            for (int i = 0; i < _lockCells2.Count; i++)
            {
                Entity _colorlock = _lockCells2[i];
                if(_colorlock.HasComponent(CId.BoardPosition))
                {
                    BoardPosition _deletePosition = _colorlock.GetComponent<BoardPosition>(CId.BoardPosition);
                    board.SetItemAt(_deletePosition.layerId, null, _deletePosition.index);
                    var itemevents = _colorlock.EnsureComponent<ItemEvents>(CId.ItemEvents);
                    var event1 = new ItemEvents.Event {
                        id = ItemEventId.Switch_in
                    };
                    itemevents.events.Add(event1);
                }

            }

            //master switch go
            for (int i = 0; i < _lockCells.Count; i++)
            {
                // Entities from indexfrom go to indexto, and those from indexto go to indexfrom.
                Entity _colorlock = _lockCells[i];
                if(_colorlock.HasComponent(CId.BoardPosition))
                {
                    SetScreenPosition(_colorlock, indexto);
                }
            }
            
            for (int i = 0; i < _lockCells2.Count; i++)
            {
                Entity _colorlock = _lockCells2[i];
                if(_colorlock.HasComponent(CId.BoardPosition))
                {
                    SetScreenPosition(_colorlock, indexfrom);
                }
            }
        }

        /// <summary>
        /// Moves an entity to _index on its own layer and stores a new ScreenPosition computed from
        /// the cell's grid coordinates. It then adds UpdateScreenPosition to flag the change.
        /// </summary>
        protected void SetScreenPosition(Entity _item, int _index)
        {
            		var boardPosition = _item.GetComponent<BoardPosition>(CId.BoardPosition);
					boardPosition.index = _index;
                    board.SetItemAt(boardPosition.layerId, _item, _index);
					
					var screenPosition = _item.AddComponent<ScreenPosition>(CId.ScreenPosition);
					screenPosition.x = board.GetScreenX(board.GetGridX(_index));
					screenPosition.y = board.GetScreenY(board.GetGridY(_index), board.GetGridX(_index));
					_item.AddComponent(CId.UpdateScreenPosition);
        }

        
    }
}
