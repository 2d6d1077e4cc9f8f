/*
 * Moves each spider factory one step to a neighboring field, leaving a net on the cover it leaves.
 * Factories are covers whose Factory component has the SPIDER type, on fields that aren't
 * stop-destroying. The field scan, the factory list and each neighbor list are shuffled, so both
 * the order and the target are random. On an infectable, unblocked neighbor a new net-factory
 * entity is built and moved across. On a neighbor blocked only by a net cover, the factory role
 * passes to that net and its hitpoints rise. RenderSpiderViews is entered once every factory has
 * been handled.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;

using Alsanor.Utils;
using Entitas;

namespace TorreDor
{
	public class HandleSpiderSpreading : Command
	{
		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IGamePhases phases { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IAudioService audioService { get; set; }

		[Inject]
		public DelayMoveItemToSignal delayMoveItemTo { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public IEntityCache itemCache { get; set; }

		[Inject]
		public RemoveAndScoreItemSignal removeAndScore { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		[Inject]
		public IRound round { get; set; }

		override public void Execute()
		{
			List<int> indices = new List<int>(board.allIndices);

			indices.Shuffle();

			// Collected before any move, so neighbors that hold a factory at the start of this run
			// are skipped and no factory moves onto another's starting field.
			List<int> spiderFactories = new List<int>();

			for (int i = 0, count = indices.Count; i < count; ++i)
			{
				int index = indices[i];

				Entitas.Entity cover = board.GetItemAt(LayerId.Covers, index);

				if (cover.HasComponent(CId.Factory) &&
					!itemHelper.IsStopDestroying(index) &&
					cover.GetComponent<FactoryType>(CId.Factory).type == FactoryType.SPIDER)
				{
					spiderFactories.Add(index);
				}
			}

			spiderFactories.Shuffle();

			for (int f = 0; f < spiderFactories.Count; ++f)
			{
				int index = spiderFactories[f];
				Entitas.Entity spiderFactoryCover = board.GetItemAt(LayerId.Covers, index);

				IList<int> neighbors = board.GetNeighborIndices(index);
				neighbors.Shuffle();

				for (int i = 0, count = neighbors.Count; i < count; ++i)
				{
					int neighborIndex = neighbors[i];

					if(!spiderFactories.Contains(neighborIndex))
					{
						Entitas.Entity item = board.GetItemAt(LayerId.Items, neighborIndex);

						if (item.HasComponent(CId.Infectable) && !itemHelper.IsBlocked(neighborIndex))
						{
							// The new entity is initialized at the factory's own index and then
							// moved, so its view travels from the old field to the neighbor.
							Entitas.Entity netFactory = itemCache.CreateEntity();
							itemFactory.InitNetCover(netFactory, index, false, 1, "");

							// HandOverView points the old cover's view at the entity that now
							// carries the factory role.
							spiderFactoryCover.AddComponent<HandOverSubView>(CId.HandOverView).handOverTarget = netFactory;

							// The Factory component is moved, not copied: the old cover loses it
							// and is retyped as a plain Net.
							FactoryType factoryType = spiderFactoryCover.RemoveComponent<FactoryType>(CId.Factory);

							netFactory.AddComponent<FactoryType>(CId.Factory).type = factoryType.type;

							netFactory.GetComponent<ItemType>(CId.ItemType).id = ItemTypeId.NetFactory;
							spiderFactoryCover.GetComponent<ItemType>(CId.ItemType).id = ItemTypeId.Net;

							//MovingTime provider
							IMoveTime moveTime = new MoveTime
							{
								duration = settings.snapInDuration * 2.0f,
								delay = 0.7f
							};

							// The move takes twice the snap-in duration after a 0.7 s delay. The
							// normal AddItemView is suppressed below and replaced by a
							// DelayedAddItemView of 1.0 s.
							delayMoveItemTo.Dispatch(netFactory, neighborIndex, moveTime, false);

							//Suppress createTriggers
							netFactory.PreventComponent(CId.AddItemView);
							
							//Creating triggers
							netFactory.AddComponent<DelayedAddItemView>(CId.DelayedAddItemView).timeLeft = 1.0f;

							AddSpiderMoveEvent(spiderFactoryCover, index, neighborIndex);

							Hitpoints factoryHitpoints = netFactory.GetComponent<Hitpoints>(CId.Hitpoints);

							// The event reports a hitpoint change from a start of 1 to the new
							// entity's current amount.
							AddHitpoitsItemEvent(netFactory, factoryHitpoints, 1);

							break;
						}
						else if (item.HasComponent(CId.Infectable) && !IsBlocked(neighborIndex))
						{
							Entitas.Entity neighborFactoryCover = board.GetItemAt(LayerId.Covers, neighborIndex);

							FactoryType factoryType = spiderFactoryCover.RemoveComponent<FactoryType>(CId.Factory);

							spiderFactoryCover.GetComponent<ItemType>(CId.ItemType).id = ItemTypeId.Net;

							neighborFactoryCover.AddComponent<FactoryType>(CId.Factory).type = factoryType.type;
							spiderFactoryCover.AddComponent<HandOverSubView>(CId.HandOverView).handOverTarget = neighborFactoryCover;
							neighborFactoryCover.GetComponent<ItemType>(CId.ItemType).id = ItemTypeId.NetFactory;

							Hitpoints hitpoints = neighborFactoryCover.GetComponent<Hitpoints>(CId.Hitpoints);
							// A net already at 5 or more hitpoints gains no hitpoint and gets no
							// hitpoint or move event, but the factory handover above has already
							// been applied.
							if(hitpoints.amount >= 5)
							{
								break;
							}
							// Example: a net at 2 hitpoints goes to 3, and the event reports 3 as
							// both its start and its current value.
							hitpoints.amount += 1;

							AddHitpoitsItemEvent(neighborFactoryCover, hitpoints, hitpoints.amount);

							AddSpiderMoveEvent(spiderFactoryCover, index, neighborIndex);
							break;
						}
					}
				}
			}

			phases.Enter(PhaseType.RenderSpiderViews);
		}

		/// <summary>
		/// Puts hitpointsStart and the hitpoints' current amount into the event options, delayed by
		/// the item's base delay.
		/// </summary>
		private void AddHitpoitsItemEvent(Entitas.Entity item, Hitpoints hitpoints, int hitpointsStart)
		{
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event itemEvent = new ItemEvents.Event
			{
				id = ItemEventId.HitpointsChanged
			};
			itemEvent.options["hitpointsStart"] = hitpointsStart;
			itemEvent.options["hitpoints"] = hitpoints.amount;

			itemEvent.AddBaseDelay(item);
			events.events.Add(itemEvent);
		}

		private void AddSpiderMoveEvent(Entitas.Entity item, int start, int target)
		{
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

			ItemEvents.Event itemEvent = new ItemEvents.Event
			{
				id = ItemEventId.Spider_Move
			};
			// Stored as a screen-space offset from start to target, not as an absolute position.
			itemEvent.options["targetPosition"] = board.GetScreenPos(target) - board.GetScreenPos(start);
			itemEvent.options["targetView"] = null;

			itemEvent.AddBaseDelay(item);
			
			events.events.Add(itemEvent);
		}

		/// <summary>
		/// Returns false only when itemHelper reports the field blocked and its cover is a Net.
		/// Every other field, unblocked ones included, counts as blocked here, so the else-if in
		/// Execute only catches net-covered fields.
		/// </summary>
		private bool IsBlocked(int neighborIndex)
		{
			if (itemHelper.IsBlocked(neighborIndex))
			{
				Entitas.Entity neighborFactoryCover = board.GetItemAt(LayerId.Covers, neighborIndex);
				ItemType itemType = neighborFactoryCover.GetComponent<ItemType>(CId.ItemType);
				if (itemType != null && itemType.id == ItemTypeId.Net)
				{
					return false;
				}
			}

			return true;
		}
	}
}
