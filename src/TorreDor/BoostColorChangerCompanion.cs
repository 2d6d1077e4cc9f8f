/*
 * Changes every item sharing the selected item's color to the boost's current color and flags each
 * changed item for a view color update. It then dispatches setNewCompanionColor. Nothing changes
 * when the selected cell has no colored item or already has the current color.
 */
using strange.extensions.command.impl;
using Entitas;
namespace TorreDor {

	public class BoostColorChangerCompanion : Command
	{
		[Inject]
		public int index { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IBoost boost { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public SetNewCompanionColorSignal setNewCompanionColor { get; set; }

		public override void Execute()
		{
			var entity = board.GetItemAt(LayerId.Items, index);
			if (entity != null && entity.HasComponent(CId.ItemColor))
			{
				var boardEntities = board.allIndices;

				var itemColorComponent = entity.GetComponent<ItemColor>(CId.ItemColor);

				// Saved before the loop, which rewrites itemColorComponent itself when it reaches
				// the selected cell, so the comparison keeps using the old color.
				ColorId colorFrom = itemColorComponent.id;
				if (itemColorComponent.id != boost.currentColor)
				{

					ColorId colorTo = boost.currentColor;
					for (int i = 0; i < boardEntities.Count; i++)
					{
						var itemColor = board.GetItemAt(LayerId.Items, i);
						var itemColorComp = itemColor.GetComponent<ItemColor>(CId.ItemColor);
						if (itemColorComp != null && itemColorComp.id == colorFrom)
						{
							itemColorComp.id = colorTo;
							itemColor.EnsureComponent(CId.UpdateViewColor);
						}
					}

					itemColorComponent.id = colorTo;
					entity.EnsureComponent(CId.UpdateViewColor);
					setNewCompanionColor.Dispatch();
				}
			}
		}
	}
}
