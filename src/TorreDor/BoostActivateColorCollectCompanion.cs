/*
 * Acts only when the activated cell's item has a colour. It hits all layers at every cell whose
 * item shares that colour, the target included, and shows lightning from the target to those
 * cells. It then hits their neighbours and finishes as a companion use; with no colour, nothing
 * happens.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateColorCollectCompanion : BoostActivateCompanion
	{
		[Inject]public HitAllLayersSignal hitAllLayers {get;set;}
		[Inject]public HitNeighborsSignal hitNeighbors {get;set;}
		[Inject]public ShowLightningBoltEffectSignal showLightningBoltEffectSignal {get;set;}
		
		public override void Execute ()
		{
			if(HasColor(activatedIndex))
			{
				Entity target = board.GetItemAt(LayerId.Items, activatedIndex);
				ColorId targetColor = target.GetComponent<ItemColor>(CId.ItemColor).id;
				List<int> targets = new List<int>();
				for(int i=0;i<board.count;i++)
				{
					Entity item = board.GetItemAt(LayerId.Items, i);
					if(item.HasComponent(CId.ItemColor))
					{
						ItemColor itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
						if(targetColor == itemColor.id)
						{
							hitAllLayers.Dispatch(i, false);
							targets.Add(i);
						}
					}
				}

				showLightningBoltEffectSignal.Dispatch(ItemEventId.ElectricBolt, target, targets, targetColor);

				hitNeighbors.Dispatch(targets, false);

				ActivatedCompanion();
				EnterHandleItemsPhase();
			}
		}
	}
}
