/*
 * Hits every items-layer cell whose colour is ColorId.Color2 on all layers, then hands the same
 * cells to the neighbour-hit signal in one call. Afterwards the companion is marked activated and
 * the item-handling phase begins. A board without that colour leads to an empty dispatch.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateSkillDissolveYellowCompanion : ActivateCompanion
	{
		[Inject]
		public HitAllLayersSignal hitAllLayers{get;set;}

		[Inject]
		public HitNeighborsSignal hitNeighbors{get;set;}

		public override void Execute ()
		{
			ColorId dColorId = ColorId.Color2;

			List<int> neighborIndices = new List<int> ();
			for (int i = 0; i < board.count; i++)
			{
				Entity item_target = board.GetItemAt(LayerId.Items, i);
				if(!item_target.HasComponent(CId.ItemColor))
				{
					continue;
				}
				ItemColor color = item_target.GetComponent<ItemColor>(CId.ItemColor);
				if(dColorId != color.id)
				{
					continue;
				}
				hitAllLayers.Dispatch(i, false);
				neighborIndices.Add(i);
			}
			// One dispatch after the scan carries every matching cell.
			hitNeighbors.Dispatch (neighborIndices, false);

			ActivatedCompanion ();
			EnterHandleItemsPhase();
		}
	}
}
