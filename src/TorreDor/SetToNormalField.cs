/*
 * Resets the Items-layer entity at the injected field's board index to an empty item through the
 * item factory; the field entity only supplies that index.
 */
using Entitas;

namespace TorreDor
{
	public class SetToNormalField: strange.extensions.command.impl.Command {
		[Inject]public Entity field{get;set;}
		[Inject]public IBoard board{get;set;}
		[Inject]public IItemFactory itemFactory{get;set;}
		[Inject]public IEntityCache entityCache{get;set;}

		public override void Execute()
		{
			BoardPosition boardPos = this.field.GetComponent<BoardPosition>(CId.BoardPosition);
			Entity itemEntity = this.board.GetItemAt (LayerId.Items, boardPos.index);
			this.itemFactory.InitEmptyItem (itemEntity, boardPos.index, LayerId.Items);
		}
	}
}
