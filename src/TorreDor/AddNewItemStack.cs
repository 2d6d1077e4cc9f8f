/*
 * Creates one fresh entity for each of the fields, items, covers and tutorial layers at the
 * injected cell and places each on the board. It then dispatches the layer-to-entity map, with a
 * view only when the cell is visible.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class AddNewItemStack : Command
	{
		[Inject]
		public int index { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IEntityCache repo { get; set; }

		[Inject]
		public InitBoardItemStackSignal initBoardItemStack { get; set; }

		public override void Execute()
		{
			var map = new Dictionary<LayerId, Entitas.Entity>();
			AddToBoard(map, LayerId.Fields);
			AddToBoard(map, LayerId.Items);
			AddToBoard(map, LayerId.Covers);
			AddToBoard(map, LayerId.Tutorial);
			var hasView = !board.IsInvisible(index);
			initBoardItemStack.Dispatch(index, map, hasView);
		}

		private void AddToBoard(IDictionary<LayerId, Entitas.Entity> map, LayerId layer)
		{
			// The chained assignment puts the same new entity into the map and onto the board for
			// this layer.
			var item = map[layer] = repo.CreateEntity();
			board.SetItemAt(layer, item, index);
		}
	}
}
