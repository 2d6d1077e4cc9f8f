/*
 * Recolors the activated cell's neighbors to the activated item's color, then marks the companion
 * activated and enters item handling. If the activated item has no ItemColor, it returns before
 * changing anything, including the companion state.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateInkNeighborsCompanion : ActivateCompanion
	{
		[Inject] public IEntityCache entityCache { get; set; }
		[Inject] public InitItemSignal initItem { get; set; }

		[Inject] public ISettings settings { get; set; }
		[Inject] public HitItemSignal hitItem { get; set; }

		public override void Execute()
		{
			if (!CanInkNeighbors(activatedIndex))
			{
				return;
			}

			// This read cannot find a missing color, because CanInkNeighbors has already required
			// ItemColor on this item.
			ColorId activateColor = board.GetItemAt(LayerId.Items, activatedIndex).GetComponent<ItemColor>(CId.ItemColor).id;
			foreach (int index in board.GetNeighborIndices(activatedIndex))
			{
				Entity itemAt = board.GetItemAt(LayerId.Items, index);
				ItemColor itemColor = itemAt.GetComponent<ItemColor>(CId.ItemColor);
				// Uncolored neighbors are skipped, and neighbors that already match get no
				// UpdateViewColor, so only changed items are redrawn.
				if (itemColor != null && itemColor.id != activateColor)
				{
					itemColor.id = activateColor;
					itemAt.EnsureComponent(CId.UpdateViewColor);
				}
			}
			ActivatedCompanion();
			EnterHandleItemsPhase();
		}
		private bool CanInkNeighbors(int index)
		{
			if (board.GetItemAt(LayerId.Items, index).HasComponent(CId.ItemColor))
			{
				return true;
			}
			return false;
		}
	}
}
