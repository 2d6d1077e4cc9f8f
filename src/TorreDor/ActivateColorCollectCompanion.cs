/*
 * Hits, across all layers, every board item that shares the tapped item's color, including the
 * tapped item itself. It then shows a lightning effect from the tapped item to those cells and
 * hits their neighbors. It runs only when the tapped cell holds a colored item.
 */
using strange.extensions.command.impl;

using TorreDor;
using Alsanor.Utils;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class ActivateColorCollectCompanion : ActivateCompanion
    {
        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject]
        public HitNeighborsSignal hitNeighbors { get; set; }
        [Inject]
        public ShowLightningBoltEffectSignal showLightningBoltEffectSignal {  get;  set; }

        public override void Execute()
        {
            if (HasColor(activatedIndex))
            {
                skillType = CompanionTypeId.ColorCollect;

                var chosenItem = board.GetItemAt(LayerId.Items, activatedIndex);

                var collectColor = chosenItem.GetComponent<ItemColor>(CId.ItemColor).id;
                var indices = new List<int>();

                // Scans indices 0 to board.count - 1 on the items layer. The gathered indices feed
                // both the effect and the neighbor hits, so both use the same set.
                for (var i = 0; i < board.count; i++)
                {
                    var item = board.GetItemAt(LayerId.Items, i);
                    if (item.HasComponent(CId.ItemColor))
                    {
                        var itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
                        if (collectColor == itemColor.id)
                        {
                            hitAllLayers.Dispatch(i, false);
                            indices.Add(i);
                        }
                    }
                }
                showLightningBoltEffectSignal.Dispatch(ItemEventId.ElectricBolt,chosenItem,indices, collectColor);
                hitNeighbors.Dispatch(indices, false);

                ActivatedCompanion();
                EnterHandleItemsPhase();
            }
        }
    }
}
