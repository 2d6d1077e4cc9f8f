/*
 * Turns the per-field scores gathered by IScore into score events on field entities, then clears
 * them. Execute walks every board index and, for each field whose score is above zero,
 * AddScoreItemEvent adds an ItemEvents entry. The entry carries the amount, an event id picked
 * from any Score_More buff, and a color when one is known.
 */
using Entitas;

namespace TorreDor
{
    public class AddScoreTexts : strange.extensions.command.impl.Command
    {
        [Inject]
        public IColors colors { get; set; }

        [Inject]
        public IScore score { get; set; }

        [Inject]
        public IBoard board { get; set; }

        public override void Execute()
        {
            for (int index = 0; index < board.count; index++)
            {
                int amount = score.GetFieldScore(index);

                if (amount > 0)
                {
                    Entitas.Entity field = board.GetItemAt(LayerId.Fields, index);
                    AddScoreItemEvent(field, amount);
                }
            }
            // Reset comes only after every index has been read, so no field's score is lost before
            // it becomes an event.
            score.Reset();
        }

        private void AddScoreItemEvent(Entitas.Entity item, int score)
        {
            var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);

            ItemEvents.Event evt = new ItemEvents.Event { id = ItemEventId.Score };

            BuffArg buff = item.GetComponent<BuffArg>(CId.Score_More);
            if (buff != null)
            {
                // The buff value picks the event id: 40 to 59 gives Score_More_2, 60 and up gives
                // Score_More_3, 11 to 39 gives Score_More_1, and 10 or less keeps plain Score; for
                // example, 45 takes the first branch.
                if (buff.buff >= 40 && buff.buff < 60)
                {
                    evt = new ItemEvents.Event { id = ItemEventId.Score_More_2 };
                }
                else if (buff.buff >= 60)
                {
                    evt = new ItemEvents.Event { id = ItemEventId.Score_More_3 };
                }
                else if (buff.buff > 10)
                {
                    evt = new ItemEvents.Event { id = ItemEventId.Score_More_1 };
                }
                // The buff is removed whatever its value, so it shapes only this one event.
                item.RemoveComponent(CId.Score_More);
            }

            evt.options["score"] = score;

            // A colored field writes its palette color into ScoreColor first, so the next check
            // finds it. A field without ItemColor can still pass on a ScoreColor set earlier.
            if (item.HasComponent(CId.ItemColor))
            {
                var color = item.GetComponent<ItemColor>(CId.ItemColor).id;
                var realColor = colors.GetColor(color);
                var scoreColor = item.EnsureComponent<ScoreColor>(CId.ScoreColor);
                scoreColor.color = realColor;
            }

            if (item.HasComponent(CId.ScoreColor))
            {
                evt.options["color"] = item.GetComponent<ScoreColor>(CId.ScoreColor).color;
            }

            evt.AddBaseDelay(item);
            itemEvents.events.Add(evt);
        }
    }
}
