/*
 * Applies one hit to an item by setting components and queuing view events. Depending on its
 * components, it activates once-on-hit items or records damage, triggers trigger-on-hit items,
 * reports ice cream hitpoints, counts hits on element bottles and arms add-moves countdowns.
 * Several of these can apply to the same item.
 */
using strange.extensions.command.impl;

using Alsanor.Utils;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class HitItem : Command
	{
		[Inject]
		public Entitas.Entity item { get; set; }

		[Inject]
		public bool destroy { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public UpdateGameUISignal updateGameUI { get; set; }

		[Inject]
		public AddMovesFlyUISignal addMovesFlyUI { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]	
		public ActivateElementBottleHitSignal activateElementBottleHit{ get; set; }

		public override void Execute()
		{
			BoardPosition boardPosition;

			// An item activates once only, because ToActivateOnceOnHit is removed and Activated
			// added below. On a stop-destroying field nothing happens here, and since the Damage
			// branch is an else, the item takes no damage either.
			if (item.HasComponent (CId.ActivateOnceOnHit) && 
				item.HasComponent (CId.ToActivateOnceOnHit) && 
				!item.HasComponent(CId.Activated))
			{
				boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
				if (!itemHelper.IsStopDestroying(boardPosition.index))
				{
					ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
					var itemEvent = new ItemEvents.Event
					{
						id = ItemEventId.Activated
					};
					
					events.events.Add(itemEvent);
					item.RemoveComponent(CId.ToActivateOnceOnHit);
					Activated activated = item.EnsureComponent<Activated>(CId.Activated);
					// Rainbow countdown items carry their color into Activated.
					if (item.HasComponent(CId.CountDownRainbow))
					{
						activated.color = item.GetComponent<CountDownRainbow>(CId.CountDownRainbow).color;
					}
				}
			}
			else if (item.HasComponent(CId.Hitpoints))
			{
				// One Damage component collects every hit on the item; OR-ing keeps destroy set
				// once any hit has asked for it.
				TorreDor.Damage damage = item.EnsureComponent<TorreDor.Damage>(CId.Damage);
				damage.destroy |= destroy;
			}

			if (item.HasComponent(CId.TriggerWhenHit))
			{
				boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
				if (!itemHelper.IsStopDestroying(boardPosition.index))
				{
					ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
					ItemEvents.Event itemEvent = new ItemEvents.Event
					{
						id = ItemEventId.Triggered
					};
					itemEvent.AddBaseDelay(item);
					events.events.Add(itemEvent);
					item.EnsureComponent (CId.Triggered);
				}
			}

			if (item.HasComponent (CId.ItemType) && item.GetComponent<ItemType> (CId.ItemType).id == ItemTypeId.IceCream) {
				// Reports one less than the current hitpoints; the IceCream item must have a
				// Hitpoints component.
				int hitpoints = item.GetComponent<Hitpoints>(CId.Hitpoints).amount - 1;
				Dictionary<string, object> options = new Dictionary<string, object> ();
				options.Add ("icecream", hitpoints);
				ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				ItemEvents.Event itemEvent = new ItemEvents.Event()
				{
					id = ItemEventId.IceCream,
					options = options
				};
				events.events.Add(itemEvent);
			}

			if (item.HasComponent(CId.ElementBottle))
			{
				ElementBottleComponent elementBottle = item.GetComponent<ElementBottleComponent> (CId.ElementBottle);
				if (!elementBottle.active) {
					// Example with originHits 3: hits one and two each queue an ElementBottleHit
					// event, and hit three queues one and sets active, after which hits are
					// ignored. The else runs only if the count already exceeds originHits, for
					// example when originHits is 0.
					elementBottle.currentHits++;
					activateElementBottleHit.Dispatch();
					if (elementBottle.currentHits <= elementBottle.originHits) {
						Dictionary<string, object> options = new Dictionary<string, object>();
						options.Add ("element_bottle", elementBottle);
						ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
						ItemEvents.Event itemEvent = new ItemEvents.Event ()
						{
							id = ItemEventId.ElementBottleHit,
							options = options
						};
						events.events.Add (itemEvent);
						if (elementBottle.currentHits == elementBottle.originHits) {
							elementBottle.active = true;
						}
					} else {
						elementBottle.active = true;
					}
				}
			}

			if (item.HasComponent(CId.CountDownAddMoves))
			{
				CountDownAddMoves data = item.GetComponent<CountDownAddMoves> (CId.CountDownAddMoves);
				// The countdown is only armed here.
				data.active = true;
			}
		}
	}
}
