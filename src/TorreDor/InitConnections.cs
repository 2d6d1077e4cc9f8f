/*
 * Builds two-way links between board cells that share a connection id, one layer at a time. Each
 * cell on a layer whose item has a Connection component is grouped under that component's id, and
 * only groups of exactly two cells are passed to the connections store.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using TorreDor;
using Alsanor.Utils;

namespace TorreDor
{
    public class InitConnections : Command
    {
        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IConnections connections { get; set; }

        public override void Execute()
        {
            // The grouping dictionary is rebuilt for every layer, so cells with the same id on
            // different layers are never paired together.
            foreach (LayerId layerId in EnumUtils.GetValues<LayerId>())
            {
                var connectionSetLengths = new Dictionary<string, List<int>>();
                foreach (int index in board.allIndices)
                {
                    Entity item = board.GetItemAt(layerId, index);
                    if (item.HasComponent(CId.Connection))
                    {
                        string setID = item.GetComponent<Connection>(CId.Connection).id;
                        if (!connectionSetLengths.TryGetValue(setID, out List<int> indices))
                        {
                            // The chained assignment stores the new list in the dictionary and
                            // also keeps it in indices, so the Add below goes into the stored
                            // list.
                            indices = connectionSetLengths[setID] = new List<int>();
                        }

                        indices.Add(index);
                    }
                }

                foreach (var indices in connectionSetLengths.Values)
                {
                    // A pair needs exactly two cells: an id seen on cells 4 and 9 links them,
                    // while an id found once, or three or more times, adds nothing.
                    if (indices.Count == 2)
                    {
                        // Each link is added in both directions, so 4 is recorded as connected to
                        // 9 and 9 to 4.
                        connections.AddConnection(layerId, indices[0], indices[1]);
                        connections.AddConnection(layerId, indices[1], indices[0]);
                    }
                }
            }
        }
    }
}
