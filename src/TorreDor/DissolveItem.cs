/*
 * Queues a dissolve event on an item's ItemEvents, choosing the directional bullet variant when
 * the item carries a Bullet_Activated component.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
	public class DissolveItem : Command {
		[Inject]
		public Entity item { get; set; }

		public override void Execute() {
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            if (item.HasComponent(CId.Bullet_Activated)) {
                var dir = item.GetComponent<Bullet_Dissolve>(CId.Bullet_Activated);
                var ev = new ItemEvents.Event() { id = ItemEventId.Bullet_Dissolve };
                ev.options["directions"] = dir.direction;
                ev.AddBaseDelay(item);
                itemEvents.events.Add(ev);
                // Removing the component makes a later dissolve of the same item fall back to the
                // plain event.
                item.RemoveComponent(CId.Bullet_Activated);
            } else {
                var ev = new ItemEvents.Event() { id = ItemEventId.Dissolve };
                ev.AddBaseDelay(item);
                itemEvents.events.Add(ev);
            }
		}
	}
}
