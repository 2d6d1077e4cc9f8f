/*
 * Gives a combo's whole score to its center item. With n items the score is n × n ×
 * settings.scoreComboItem; for example, 4 items at 10 each give 160, stored in the center's
 * ScoringValue. Every other combo item gets PreventComponent for ScoringValue and ToBeScored.
 */
using strange.extensions.command.impl;
using Entitas;

namespace TorreDor
{
    public class ScoreCombo : Command
    {
        [Inject]
        public Combo combo { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IBoard board { get; set; }

        public override void Execute()
        {
            var amountObjects = combo.items.Count;
            var scoreToDistribute = amountObjects * amountObjects * settings.scoreComboItem;
            for (int i = 0; i < amountObjects; i++)
            {
                var index = combo.items[i];
                var item = board.GetItemAt(LayerId.Items, index);
                if (index == combo.center)
                {
                    item.EnsureComponent<ScoringValue>(CId.ScoringValue).amount = scoreToDistribute;
                }
                else
                {
                    item.PreventComponent(CId.ScoringValue);
                    item.PreventComponent(CId.ToBeScored);
                }
            }
        }
    }
}
