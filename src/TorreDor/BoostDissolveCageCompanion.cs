/*
 * Finds Covers-layer entities by their ItemType component and keeps those whose type id is Caged.
 * It hits all layers, with false, at each of their cells; covers without a BoardPosition are
 * skipped.
 */
using strange.extensions.command.impl;
using Entitas;
namespace TorreDor {

	public class BoostDissolveCageCompanion : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public HitAllLayersSignal hitAllLayers { get; set; }

		public override void Execute()
		{
			var covers = board.FindItemsWithComponent(LayerId.Covers, CId.ItemType);

			foreach (var cover in covers)
			{
				var coverType = cover.GetComponent<ItemType>(CId.ItemType);
				if (coverType.id == ItemTypeId.Caged)
				{
					var position = cover.GetComponent<BoardPosition>(CId.BoardPosition);

					if (position != null)
					{
						hitAllLayers.Dispatch(position.index, false);
					}
				}
			}
		}
	}
}
