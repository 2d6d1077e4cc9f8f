/*
 * Places a black hole at the chosen cell and activates it. It then queues a SpiralIn event toward
 * that cell on each Hitpoints entity in the neighbouring cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateBombClassicCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitBlackHole(item, index);
			item.AddComponent<Activated>(CId.Activated);
			
			IList<int> neighbors = board.GetNeighborIndices(index);
			float delay = 0f;
			for(int i=0;i<neighbors.Count;i++)
			{
				int neighborIndex = neighbors[i];
				
				foreach(Entity neighbourItem in board.GetItemsAt(neighborIndex))
				{
					if(neighbourItem.HasComponent(CId.Hitpoints))
					{
						AttachSpiralInEvent(neighbourItem, index, delay);
					}
				}
				
				delay += 0f;
			}
		}
		
		/// <summary>
		/// The event starts at the item's base delay plus the given delay. The base delay then
		/// grows by that delay plus 0.1, so events queued later on this item follow the spiral. For
		/// example, base 0 and delay 0 give SpiralIn at 0 and later events at 0.1.
		/// </summary>
		private void AttachSpiralInEvent(Entity item, int index, float delay)
		{
			ItemEvents ev = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event newEvent = new ItemEvents.Event () {
				id 			= ItemEventId.SpiralIn,
				options 	= new Dictionary<string, object>(){
					{"targetPosition", board.GetScreenPos(index)}
				}
			};
			newEvent.AddBaseDelay(item);
			newEvent.delay += delay;
			ev.events.Add(newEvent);
			
			Delay d = item.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
			d.delay += delay + 0.1f;
		}
	}
}
