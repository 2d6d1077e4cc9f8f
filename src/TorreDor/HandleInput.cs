/*
 * Base command for tap and drag input. It holds the injected board, shared move state, signals and
 * phase machine, and provides the swap helpers. SwapItems and SwapItemsHalfReturn both record the
 * pair in the move object, queue item events on the two Items-layer entities, and send each item
 * to the other's index over snapInDuration. Both then enter RenderSnappingIn and play the swap
 * sound. Only the full swap lifts the origin item to the ItemsSwap layer and queues Swapping
 * direction events.
 */
using Entitas;
using System.Collections.Generic;

namespace TorreDor
{
	public abstract class HandleInput : strange.extensions.command.impl.Command
	{
		[Inject]public IBoard board{get;set;}
		[Inject]public ISettings settings{get;set;}
		[Inject]public ICurrentMove move{get;set;}
		[Inject]public MoveItemToSignal moveItemTo{get;set;}
		[Inject]public MoveItemToHalfReturnSignal moveItemToHalfReturn{get;set;}
		[Inject]public IAudioService audioService{get;set;}
		[Inject]public IGamePhases phases{get;set;}
		[Inject]public SetSelectionSignal setSelection{get;set;}

		/// <summary>
		/// Linear scan that returns the first entity having the component, or null for an empty
		/// list or no match.
		/// </summary>
		protected Entity FindByComponent (IList<Entity> entities, int compTypeId)
		{
			int count = entities.Count;
			for (int i = 0; i < count; i++) {
				Entity e = entities [i];
				if (e.HasComponent(compTypeId)) {
					return e;
				}
			}
			return null;
		}				

		protected void SwapItems(int originIndex, int targetIndex)
		{
			Entity originItem = board.GetItemAt(LayerId.Items, originIndex);
			Entity targetItem = board.GetItemAt(LayerId.Items, targetIndex);

			// HandleTapInput treats any target other than -1 as a finished pair, so the next tap
			// starts a new selection.
			this.move.origin = originIndex;
			this.move.target = targetIndex;

			// add animateItem events for first item and second item
			AddItemEventSwapping(originItem, true);
			AddItemEventSwapping(targetItem, false);

			// add ItemEvent for item shootingAnims
			AddItemEventForSwapDirection(originItem, originIndex, targetIndex);
			AddItemEventForSwapDirection(targetItem, targetIndex, originIndex);

			// apply swap
			this.moveItemTo.Dispatch(originItem, targetIndex, this.settings.snapInDuration, false);
			this.moveItemTo.Dispatch(targetItem, originIndex, this.settings.snapInDuration, false);

			this.phases.Enter(PhaseType.RenderSnappingIn);
			this.audioService.Play(AudioId.Swap, true);
		}

		protected void SwapItemsHalfReturn(int originIndex, int targetIndex)
		{
			Entity originItem = board.GetItemAt(LayerId.Items, originIndex);
			Entity targetItem = board.GetItemAt(LayerId.Items, targetIndex);

			this.move.origin = originIndex;
			this.move.target = targetIndex;

			// add animateItem events for first item and second item
			AddItemEventSwapping(originItem, false);
			AddItemEventSwapping(targetItem, false);

			// apply swap
			this.moveItemToHalfReturn.Dispatch(originItem, targetIndex, this.settings.snapInDuration, false);
			this.moveItemToHalfReturn.Dispatch(targetItem, originIndex, this.settings.snapInDuration, false);

			this.phases.Enter(PhaseType.RenderSnappingIn);
			this.audioService.Play(AudioId.Swap, true);
		}

		private void AddItemEventForSwapDirection(Entity item, int originIndex, int targetIndex)
		{
			// Each item's direction runs from its own start to its destination, so the two calls
			// pass the indices in opposite order.
			int myDirection = this.board.GetDirection(originIndex, targetIndex);
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event ev = new ItemEvents.Event() { id = ItemEventId.Swapping };
			ev.options["directions"] = new int[]{ myDirection };
			ev.delay = 0;
			itemEvents.events.Add(ev);
			// Only items that already carry ShootingDirection are updated; others just receive the
			// event.
			if(item.HasComponent(CId.ShootingDirection)){
				item.GetComponent<ShootingDirection> (CId.ShootingDirection).direction = myDirection;
			}
		}

		private void AddItemEventSwapping(Entity item, bool active)
		{
			ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event ev = new ItemEvents.Event(){ id = active ? ItemEventId.SwappingAdd : ItemEventId.SwappingRemove };
			ev.options["target_layer"] = active ? LayerId.ItemsSwap : LayerId.Items;
			itemEvents.events.Add(ev);
		}

		/// <summary>
		/// selected defaults to false, so one-argument calls deselect.
		/// </summary>
		protected void SetSelectionLayer(int itemIndex, bool selected = false)
		{
			this.setSelection.Dispatch (itemIndex, selected);
		}

	}
}
