/*
 * Hits every item stacked on one board field. The stack is scanned from its last entry to its
 * first, and each collected item goes to Hit, which dispatches HitItemSignal with the destroy
 * flag. Hit is virtual, so subclasses can change how each item is hit.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
	public class HitAllLayers : Command
	{
		[Inject]
		public int index { get; set; }

		[Inject]
		public bool destroy { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public HitItemSignal hitItem { get; set; }

		[Inject]
		public IAudioService audioService { get; set; }


		override public void Execute()
		{
			IList<Entitas.Entity> items = CollectHittableItems();

			for(int i = 0; i < items.Count; ++i)
			{
				Entitas.Entity item = items[i];
				Hit(item);
			}
		}

		IList<Entitas.Entity> CollectHittableItems()
		{
			List<Entitas.Entity> items = new List<Entitas.Entity>();

			IList<Entitas.Entity> itemStack = board.GetItemsAt(index);
			int sound = -1;
			for(int itemIndex = itemStack.Count-1; itemIndex >= 0; --itemIndex)
			{
				Entitas.Entity item = itemStack[itemIndex];
				items.Add(item);
				TorreDor.PlaySound playsound = item.GetComponent<TorreDor.PlaySound>(CId.PlaySoundAtLayerHit);
				if(playsound != null)
				{
					// Later entries in the scan overwrite earlier ones, so the collected item
					// nearest the start of the stack sets the sound. Only ids above zero are
					// played.
					sound = (int) playsound.audioId;
				}

				// In destroy mode a DestroyStopping item cancels the whole hit: the list is
				// emptied, so nothing on the field is hit.
				if(destroy)
				{
					if(item.HasComponent(CId.DestroyStopping))
					{
						items.Clear();
						break;
					}
				}
				else
				{
					// In hit mode a HitStopping item is itself hit, since it was added above, but
					// entries after it in scan order are not.
					if(item.HasComponent(CId.HitStopping)) 	
					{
						break;
					}
				}
			}
			if(sound > 0)
			{
				audioService.Play((AudioId) sound, true);
			}
			return items;
		}

		virtual protected void Hit(Entitas.Entity item)
		{
			hitItem.Dispatch(item, destroy);
		}
	}
}
