/*
 * Writes the board as text grids into the injected layouts map, with one entry per LayerId under
 * its lowercase name. In each layer pass, every entity with a Serialization component writes its
 * layout strings into grids keyed by serialization key. Each grid is created on first use as
 * board.height rows of board.width dashes.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
    public class SerializeBoard : Command {
        [Inject]
        public IDictionary<string, IDictionary<string, IList<string>>> layouts { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public ILevel level { get; set; }

        public override void Execute() {
            foreach (LayerId layer in Enum.GetValues(typeof(LayerId)))
            {
                var storage = new Dictionary<string, IList<string>> ();
                for (var i = 0; i < board.count; i++) {
                    Entity entity = board.GetItemAt (layer, i);
                    if (entity.HasComponent (CId.Serialization)) {
                        Serialization serialization = entity.GetComponent<Serialization> (CId.Serialization);
                        var x = board.GetGridX (i);
                        var y = board.GetGridY (i);

                        foreach (var serializationElement in serialization.data) {
                            var layout = serializationElement.Value;
                            var layerKey = serializationElement.Key;

                            // The layout replaces the single character at column x of row y: row
                            // "-----" with x 2 and layout "A" becomes "--A--". Cells with no
                            // serialized entity stay '-'.
                            IList<string> row = EnsureLayer (layerKey, storage);
                            var line = row [y];
                            line = line.Remove (x, 1);
                            line = line.Insert (x, layout);
                            row [y] = line;
                        }
                    }
                }
    
                string layerId = layer.ToString().ToLower();

                // Storage is rebuilt for each LayerId, so each pass replaces any earlier entry for
                // that layer.
                layouts [layerId] = storage;

            }
        }

        private IList<string> EnsureLayer( string layerId, Dictionary<string, IList<string>> layerGroup) {
            if (!layerGroup.ContainsKey (layerId)) {
                var rows = new List<string> ();
                for (var i = 0; i < board.height; i++) {
                    rows.Add (CreateRow (board.width));
                }
                layerGroup[layerId] = rows;
            }
            return layerGroup [layerId];
        }

        private string CreateRow(int width) {
            string row = "";
            for (int i = 0; i < width; i++) {
                row += "-";
            }
            return row;
        }
    }
}
