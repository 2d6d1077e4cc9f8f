/*
 * Colours the items the level leaves to chance: a '?' in the level's colour grid makes InitItem
 * give the item ColorId.Random. First the adaptive colour spawning gets its range for this board:
 * connectionsStart is the largest gem cluster now, connectionsAll the largest once every hittable
 * obstacle, droppable and creator field is counted in (AdjustColorSpawningPercentages moves the
 * level's acsMin..acsMax offset along this range); then the round's spawn percentages are set from
 * the board. Each random item draws its colour from those percentages; when the colour would
 * complete a combo with the items coloured before it, the other spawn colours are tried in turn,
 * and the drawn colour stays if all of them would. The item's view is told to show its colour.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class InitRandomColors : Command
    {
        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IFindCombosHelper findCombosHelper { get; set; }

        [Inject]
        public IAdaptiveColorSpawning adaptiveColorSpawning { get; set; }

        [Inject]
        public FindGemClustersSignal findGemClusters { get; set; }

        [Inject]
        public AdjustColorSpawningPercentagesSignal adjustColorSpawningPercentages { get; set; }

        public override void Execute()
        {
            adaptiveColorSpawning.connectionsStart = GetMaxConnections(FindGemClusters.Options.IgnoreEmpties);
            adaptiveColorSpawning.connectionsAll = GetMaxConnections(FindGemClusters.Options.UseAllHitableItems
                | FindGemClusters.Options.UseDroppables | FindGemClusters.Options.UseCreatorFields);
            adjustColorSpawningPercentages.Dispatch();

            foreach (int index in board.allIndices)
            {
                Entity item = board.GetItemAt(LayerId.Items, index);
                ItemColor itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
                if (itemColor != null && itemColor.id == ColorId.Random)
                {
                    itemColor.id = PickColor(itemColor, index);
                    item.EnsureComponent(CId.UpdateViewColor);
                }
            }
        }

        private int GetMaxConnections(FindGemClusters.Options options)
        {
            var gemClusters = new List<GemCluster>();
            findGemClusters.Dispatch(gemClusters, options);
            return adaptiveColorSpawning.GetMaxConnections(gemClusters, true);
        }

        private ColorId PickColor(ItemColor itemColor, int index)
        {
            ColorId drawn = round.GetRandomColor();
            if (!MakesCombo(itemColor, drawn, index))
            {
                return drawn;
            }
            foreach (ColorId other in round.colorSpawnPercentages.Keys)
            {
                if (other != drawn && !MakesCombo(itemColor, other, index))
                {
                    return other;
                }
            }
            return drawn;
        }

        private bool MakesCombo(ItemColor itemColor, ColorId colorId, int index)
        {
            itemColor.id = colorId;
            var combos = new List<Combo>();
            findCombosHelper.Execute(combos, new List<int> { index }, true);
            return combos.Count > 0;
        }
    }
}
