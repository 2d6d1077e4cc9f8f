/*
 * Moves the items along the board's pipes once the player's move has settled (FindAndDissolveCombos
 * sends it, then enters HandleItems, whose later cascade check finds any combos this makes). A pipe
 * starts at a field marked PipeStart and runs from field to field in each pipe field's toDirection
 * until its end piece (pipe type 3). Every item on a pipe moves one field on; the item on the end
 * piece leaves the pipe and comes back in at the start (Pipe_Out, then Pipe_In once the others have
 * moved). A pipe moves only when every item on it is movable and not held by a blocker or cover;
 * otherwise it stays as it is. Each pipe field plays its move animation (Pipe_Move).
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class UpdatePipeMove : Command
    {
        private const int PIPE_END = 3;

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        public override void Execute()
        {
            foreach (int start in board.FindItemIndicesWithComponent(LayerId.Fields, CId.PipeStart))
            {
                IList<int> path = GetPath(start);
                if (path.Count > 1 && CanMove(path))
                {
                    MoveItems(path);
                    AddPipeEvents(path);
                }
            }
        }

        // The pipe's field indices from its start to its end piece.
        private IList<int> GetPath(int start)
        {
            var path = new List<int>();
            int index = start;
            while (index >= 0 && !path.Contains(index))
            {
                PipeType pipe = board.GetItemAt(LayerId.Fields, index).GetComponent<PipeType>(CId.Pipe);
                if (pipe == null)
                {
                    break;
                }
                path.Add(index);
                if (pipe.pipeType == PIPE_END)
                {
                    break;
                }
                index = board.GetNeighborIndex(index, pipe.toDirection);
            }
            return path;
        }

        private bool CanMove(IList<int> path)
        {
            foreach (int index in path)
            {
                Entity item = board.GetItemAt(LayerId.Items, index);
                if (!item.HasComponent(CId.Movable) || itemHelper.IsBlocked(index) || itemHelper.IsCoverConstrain(index))
                {
                    return false;
                }
            }
            return true;
        }

        private void MoveItems(IList<int> path)
        {
            int last = path.Count - 1;
            var items = new List<Entity>();
            foreach (int index in path)
            {
                items.Add(board.GetItemAt(LayerId.Items, index));
            }

            float duration = settings.pipeItemMoveDuration;
            for (int i = 0; i < last; i++)
            {
                moveItemTo.Dispatch(items[i], path[i + 1], duration, false);
            }

            // The leaving item jumps to the start once the others have moved (a move of no length
            // after a delay), so it is not seen crossing the board.
            Entity leaving = items[last];
            AddItemEvent(leaving, ItemEventId.Pipe_Out, 0f);
            AddItemEvent(leaving, ItemEventId.Pipe_In, duration);
            moveItemTo.Dispatch(leaving, path[0], 0f, false);
            leaving.GetComponent<Moving>(CId.Moving).delay = duration;
        }

        private void AddPipeEvents(IList<int> path)
        {
            foreach (int index in path)
            {
                Entity field = board.GetItemAt(LayerId.Fields, index);
                PipeType pipe = field.GetComponent<PipeType>(CId.Pipe);
                var itemEvent = new ItemEvents.Event { id = ItemEventId.Pipe_Move };
                itemEvent.options["fromeDir"] = pipe.fromDirection;
                itemEvent.options["toDir"] = pipe.toDirection;
                field.EnsureComponent<ItemEvents>(CId.ItemEvents).events.Add(itemEvent);
            }
        }

        private void AddItemEvent(Entity item, ItemEventId id, float delay)
        {
            var itemEvent = new ItemEvents.Event { id = id, delay = delay };
            item.EnsureComponent<ItemEvents>(CId.ItemEvents).events.Add(itemEvent);
        }
    }
}
