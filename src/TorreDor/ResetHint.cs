/*
 * Undoes an active hint. Each hinted item that still has a view gets an Idle event, then the
 * hinted list and suggested move are cleared so PrepareHint can run again.
 */
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor {
	public class ResetHint : Command {

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IHint hint { get; set; }

		public override void Execute() {
			if (hint.suggestedMove != null) {
				for (int i = 0; i < hint.hintedItems.Count; i++) {
					var item = hint.hintedItems[i];
					ResetEffects(item);
				}
				hint.hintedItems.Clear();
				hint.suggestedMove = null;
			}
		}

		void ResetEffects(Entitas.Entity item) {
			var viewComponent = item.GetComponent<ViewComponent>(CId.ViewComponent);
			// Items without a view get no event but are still dropped from the list.
			if(viewComponent != null && viewComponent.view != null){
				var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				ItemEvents.Event ev = new ItemEvents.Event();
				ev.id = ItemEventId.Idle;
				itemEvents.events.Add(ev);
			}
		}
	}
}
