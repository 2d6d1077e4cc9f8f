/*
 * One level read from a level file entry and written back by Serialize in the same shape, so the
 * editor's files load again unchanged. The entry's "n" is the level's position, levelNum - 1. Goals
 * and spawn tables keyed by an item or companion type use the enum names as keys ("Dirt", "Boss");
 * colours are ColorId numbers. The layout is "layers": layer name -> grid name -> rows, one
 * character per column ({"items": {"types": ["***", ...], "colors": ["0?1", ...]}}), and
 * "blockEdges" holds one digit per cell (bits 1, 2 and 4). A missing key leaves the empty default.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    /// <summary>
    /// Update fills every field from one entry and Serialize writes the same keys back, so Clone
    /// can copy a level by running one into the other. The layout grids are built lazily: the cell
    /// setters create a missing grid at the level's current width and height.
    /// </summary>
    public class Level : ILevel, IUpdateable
    {
        /// <summary>
        /// Update and Serialize both use these keys, so what is written is read back under the same
        /// names.
        /// </summary>
        const string POSITION = "n";
        const string LAYERS = "layers";
        const string BLOCK_EDGES = "blockEdges";
        /// <summary>
        /// Fills a newly made block edge grid and stands for cells outside it; as a digit it parses
        /// to 0 in HaveBlockEdgeDir, so no direction is blocked.
        /// </summary>
        const char NO_BLOCK_EDGE = '0';
        /// <summary>
        /// Fill for every cell of a layer grid that SetToLayer has to create.
        /// </summary>
        const char EMPTY_CELL = '-';

        /// <summary>
        /// Spawn table keys (as the level editor writes them) to the component that marks such an
        /// item on the board. RefillGem counts the items carrying it to keep each key between its
        /// minimum and maximum.
        /// </summary>
        public static readonly IDictionary<string, int> ItemType_CID_Map = new Dictionary<string, int>
        {
            {ItemTypeId.Dirt + "_1", CId.Dirt},
            {ItemTypeId.Dirt + "_2", CId.Dirt},
            {ItemTypeId.Dirt + "_3", CId.Dirt},
            {ItemTypeId.Dirt + "_4", CId.Dirt},
            {ItemTypeId.Dirt + "_5", CId.Dirt},
            {ItemTypeId.CannonGem.ToString(), CId.CannonShooting},
            {ItemTypeId.Question.ToString(), CId.SpawnItem},
            {ItemTypeId.Key + "_0", CId.Key},
            {ItemTypeId.Key + "_1", CId.Key},
            {ItemTypeId.Key + "_2", CId.Key},
            {ItemTypeId.Key + "_3", CId.Key},
            {ItemTypeId.Key + "_4", CId.Key},
            {ItemTypeId.Key + "_5", CId.Key},
        };

        /// <summary>
        /// Kept to give clones the same services.
        /// </summary>
        ISettings _settings;
        /// <summary>
        /// Like _settings, these are only passed on, to the level each Clone builds.
        /// </summary>
        IGameConfig _gameConfig;
        IColors _colors;

        /// <summary>
        /// Layer name to grid name to grid, e.g. "items" -> "types".
        /// </summary>
        Dictionary<string, Dictionary<string, LevelMatrix>> _layers = new Dictionary<string, Dictionary<string, LevelMatrix>>();
        /// <summary>
        /// Null until an entry with "blockEdges" is read or SetToBlockEdge writes a cell; while it
        /// is null, Serialize leaves the key out, so a level without edges is written back without
        /// one.
        /// </summary>
        LevelMatrix _blockEdges;

        public int levelNum { get; set; }
        public string id { get; set; }
        public string name { get; set; }

        /// <summary>
        /// Only Update sets these; they size the grids the setters create, and width turns board
        /// indices into cells in HaveBlockEdgeDir.
        /// </summary>
        public int width { get; private set; }
        public int height { get; private set; }

        public int maxMoves { get; set; }
        public int energy { get; set; }

        public bool movesOver { get; set; }
        public int minScoreWinningCondition { get; set; }
        public IDictionary<ItemTypeId, int> typeWinningConditions { get; private set; }
        public IList<ColorWinningCondition> colorWinningConditions { get; private set; }
        public IDictionary<CompanionTypeId, int> skillWinningConditions { get; private set; }
        /// <summary>
        /// GetStarsForScore walks this list in order and stops at the first threshold the score
        /// misses.
        /// </summary>
        public IList<int> starThresholds { get; set; }

        public IList<ColorId> colorSpawningOrder { get; private set; }
        public int acsMin { get; set; }
        public int acsMax { get; set; }
        /// <summary>
        /// The spawn tables keep string keys as written, so suffixed keys such as "Dirt_1" from
        /// ItemType_CID_Map can be told apart; only ensureItems and the goal maps are parsed into
        /// enum keys.
        /// </summary>
        public IDictionary<string, int> itemSpawnPercentages { get; private set; }
        public IDictionary<string, int> itemSpawnMin { get; private set; }
        public IDictionary<string, int> itemSpawnMax { get; private set; }
        public IDictionary<string, int> itemTotalSpawnMin { get; private set; }
        public IDictionary<string, int> itemTotalSpawnMax { get; private set; }
        /// <summary>
        /// Keyed by item type like the goal maps; Update parses each name with EnumUtils.ParseEnum.
        /// </summary>
        public IDictionary<ItemTypeId, int> ensureItems { get; private set; }
        public IList<ItemTypeId> preventItems { get; private set; }
        public bool superMergingEnabled { get; set; }

        public string bossName { get; set; }
        public string spawningSetName { get; set; }

        /// <summary>
        /// A boss level is one whose goals include beating the boss.
        /// </summary>
        public bool hasBoss
        {
            // Depends only on the goal map; bossName plays no part.
            get { return typeWinningConditions.ContainsKey(ItemTypeId.Boss); }
        }

        public CompanionTypeId companionType { get; set; }
        public int companionRequiredCharge { get; set; }

        /// <summary>
        /// Comma-separated tutorial names, or null when the level has none.
        /// </summary>
        public string tutorialString { get; private set; }

        /// <summary>
        /// An empty level: no layout, no goals and no spawning rules.
        /// </summary>
        public Level(ISettings settings, IGameConfig gameConfig, IColors colors)
        {
            _settings = settings;
            _gameConfig = gameConfig;
            _colors = colors;

            // Strings start as "", the same fallback Update passes, while tutorialString stays
            // null.
            id = "";
            name = "";
            bossName = "";
            spawningSetName = "";
            // Every collection starts empty and non-null, so the goal checks, hasBoss and
            // Serialize can run before any Update.
            typeWinningConditions = new Dictionary<ItemTypeId, int>();
            colorWinningConditions = new List<ColorWinningCondition>();
            skillWinningConditions = new Dictionary<CompanionTypeId, int>();
            starThresholds = new List<int>();
            colorSpawningOrder = new List<ColorId>();
            itemSpawnPercentages = new Dictionary<string, int>();
            itemSpawnMin = new Dictionary<string, int>();
            itemSpawnMax = new Dictionary<string, int>();
            itemTotalSpawnMin = new Dictionary<string, int>();
            itemTotalSpawnMax = new Dictionary<string, int>();
            ensureItems = new Dictionary<ItemTypeId, int>();
            preventItems = new List<ItemTypeId>();
        }

        /// <summary>
        /// Replaces rather than merges: each collection and the layer map is built anew, so grids
        /// from an earlier Update or SetToLayer are dropped, and collections handed out earlier
        /// keep their old content.
        /// </summary>
        public void Update(JSONNode data)
        {
            // The entry stores a zero-based position; Serialize subtracts the one added here.
            levelNum = data.GetInt(POSITION) + 1;
            id = data.GetString("id", "");
            name = data.GetString("name", "");
            width = data.GetInt("width");
            height = data.GetInt("height");
            maxMoves = data.GetInt("maxMoves");
            energy = data.GetInt("energy");

            movesOver = data.GetBoolean("movesOver");
            minScoreWinningCondition = data.GetInt("minScoreWinningCondition");
            typeWinningConditions = ReadEnumMap<ItemTypeId>(data, "typeWinningConditions");
            colorWinningConditions = ReadColorWinningConditions(data.GetCollection("colorWinningConditions"));
            skillWinningConditions = ReadEnumMap<CompanionTypeId>(data, "skillWinningConditions");
            starThresholds = ReadInts(data.GetCollection("starThresholds"));

            colorSpawningOrder = ReadColors(data.GetCollection("colorSpawningOrder"));
            acsMin = data.GetInt("acsMin");
            acsMax = data.GetInt("acsMax");
            itemSpawnPercentages = ReadMap(data, "itemSpawnPercentages");
            itemSpawnMin = ReadMap(data, "itemSpawnMin");
            itemSpawnMax = ReadMap(data, "itemSpawnMax");
            itemTotalSpawnMin = ReadMap(data, "itemTotalSpawnMin");
            itemTotalSpawnMax = ReadMap(data, "itemTotalSpawnMax");
            ensureItems = ReadEnumMap<ItemTypeId>(data, "ensureItems");
            preventItems = new List<ItemTypeId>();
            // A missing "preventItems" leaves the list empty; each entry is a type name parsed
            // into ItemTypeId.
            JSONArray prevented = data.GetCollection("preventItems");
            if (prevented != null)
            {
                foreach (JSONNode type in prevented)
                {
                    preventItems.Add(EnumUtils.ParseEnum<ItemTypeId>(type.AsString()));
                }
            }
            superMergingEnabled = data.GetBoolean("superMergingEnabled");

            bossName = data.GetString("bossName", "");
            spawningSetName = data.GetString("spawningSetName", "");
            string companion = data.GetString("companionType");
            // A missing or empty name gives the enum's zero value without parsing; Serialize then
            // writes that value's name back, or "0" when no member has that value.
            companionType = string.IsNullOrEmpty(companion) ? default(CompanionTypeId) : EnumUtils.ParseEnum<CompanionTypeId>(companion);
            companionRequiredCharge = data.GetInt("companionRequiredCharge");
            tutorialString = data.GetString("tutorialString");

            // The whole layout is replaced, including layers the new entry lacks.
            _layers = new Dictionary<string, Dictionary<string, LevelMatrix>>();
            IDictionary<string, JSONNode> layers = data.GetDictionary(LAYERS);
            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    var matrices = new Dictionary<string, LevelMatrix>();
                    IDictionary<string, JSONNode> layerData = layer.Value.AsDictionary();
                    // A layer whose value yields no dictionary is still stored, with no grids, so
                    // Serialize writes it back as an empty object.
                    if (layerData != null)
                    {
                        foreach (var matrix in layerData)
                        {
                            // Each grid is an array of row strings, stored under its grid name
                            // within the layer.
                            matrices[matrix.Key] = ReadMatrix(matrix.Value.AsCollection());
                        }
                    }
                    _layers[layer.Key] = matrices;
                }
            }
            JSONArray blockEdges = data.GetCollection(BLOCK_EDGES);
            // Cleared when the entry has no block edges, so edges from a previous entry do not
            // linger.
            _blockEdges = blockEdges != null ? ReadMatrix(blockEdges) : null;
        }

        /// <summary>
        /// Builds new dictionaries and lists on every call, so the caller can change or keep the
        /// result without touching the level; enum keys become names, colours numbers and grids
        /// their rows.
        /// </summary>
        public IDictionary<string, object> Serialize()
        {
            var data = new Dictionary<string, object>();
            data[POSITION] = levelNum - 1;
            data["id"] = id;
            data["name"] = name;
            data["width"] = width;
            data["height"] = height;
            data["maxMoves"] = maxMoves;
            data["energy"] = energy;

            data["movesOver"] = movesOver;
            data["minScoreWinningCondition"] = minScoreWinningCondition;
            data["typeWinningConditions"] = WriteEnumMap(typeWinningConditions);
            // Each condition is written as {"colors": [...], "amount": n}, the shape
            // ReadColorWinningConditions reads back.
            var colorConditions = new List<object>();
            foreach (ColorWinningCondition condition in colorWinningConditions)
            {
                colorConditions.Add(new Dictionary<string, object>
                {
                    {"colors", WriteColors(condition.colors)},
                    {"amount", condition.amount},
                });
            }
            data["colorWinningConditions"] = colorConditions;
            data["skillWinningConditions"] = WriteEnumMap(skillWinningConditions);
            data["starThresholds"] = new List<int>(starThresholds);

            data["colorSpawningOrder"] = WriteColors(colorSpawningOrder);
            data["acsMin"] = acsMin;
            data["acsMax"] = acsMax;
            data["itemSpawnPercentages"] = new Dictionary<string, int>(itemSpawnPercentages);
            data["itemSpawnMin"] = new Dictionary<string, int>(itemSpawnMin);
            data["itemSpawnMax"] = new Dictionary<string, int>(itemSpawnMax);
            data["itemTotalSpawnMin"] = new Dictionary<string, int>(itemTotalSpawnMin);
            data["itemTotalSpawnMax"] = new Dictionary<string, int>(itemTotalSpawnMax);
            data["ensureItems"] = WriteEnumMap(ensureItems);
            var prevented = new List<string>();
            foreach (ItemTypeId type in preventItems)
            {
                prevented.Add(type.ToString());
            }
            data["preventItems"] = prevented;
            data["superMergingEnabled"] = superMergingEnabled;

            data["bossName"] = bossName;
            data["spawningSetName"] = spawningSetName;
            // Always written, even when Update found no companion.
            data["companionType"] = companionType.ToString();
            data["companionRequiredCharge"] = companionRequiredCharge;
            // Written even when null.
            data["tutorialString"] = tutorialString;

            var layers = new Dictionary<string, object>();
            foreach (var layer in _layers)
            {
                var matrices = new Dictionary<string, object>();
                foreach (var matrix in layer.Value)
                {
                    matrices[matrix.Key] = matrix.Value.ToRows();
                }
                layers[layer.Key] = matrices;
            }
            data[LAYERS] = layers;
            // The key is omitted rather than written empty, matching the null state Update gives a
            // missing key.
            if (_blockEdges != null)
            {
                data[BLOCK_EDGES] = _blockEdges.ToRows();
            }
            return data;
        }

        /// <summary>
        /// A separate copy with the same content, made by reading back what Serialize writes.
        /// </summary>
        public ILevel Clone()
        {
            // The content goes out to JSON text and back through Update, so the clone shares no
            // collection or grid with this level; a null block edge grid stays null in the clone.
            var clone = new Level(_settings, _gameConfig, _colors);
            clone.Update(JSON.Deserialize(JSON.Serialize(Serialize())));
            return clone;
        }

        /// <summary>
        /// The grid, or null when the level has no such layer or grid.
        /// </summary>
        public LevelMatrix GetMatrix(string layerId, string matrixId)
        {
            Dictionary<string, LevelMatrix> matrices;
            LevelMatrix matrix;
            // Both lookups must succeed; a missing layer and a missing grid both give null.
            if (_layers.TryGetValue(layerId, out matrices) && matrices.TryGetValue(matrixId, out matrix))
            {
                return matrix;
            }
            return null;
        }

        /// <summary>
        /// The cell as a one-character string, e.g. "*" for a gem in items/types; null when the grid
        /// is missing or the cell lies outside it.
        /// </summary>
        public string GetFromLayer(string layerId, string matrixId, int x, int y)
        {
            LevelMatrix matrix = GetMatrix(layerId, matrixId);
            // The bounds check turns an out-of-range cell into null instead of a call into the
            // grid with bad coordinates.
            if (matrix == null || !matrix.Contains(x, y))
            {
                return null;
            }
            return matrix.Get(x, y).ToString();
        }

        /// <summary>
        /// Writes the first character of value. A missing layer or grid is created at the level's
        /// size with every other cell "-".
        /// </summary>
        public void SetToLayer(string layerId, string matrixId, int x, int y, string value)
        {
            Dictionary<string, LevelMatrix> matrices;
            // The layer is created empty on first write so the grid can be added to it.
            if (!_layers.TryGetValue(layerId, out matrices))
            {
                matrices = new Dictionary<string, LevelMatrix>();
                _layers[layerId] = matrices;
            }
            LevelMatrix matrix;
            if (!matrices.TryGetValue(matrixId, out matrix))
            {
                // Sized by width and height as they stand at this write.
                matrix = new LevelMatrix(width, height, EMPTY_CELL);
                matrices[matrixId] = matrix;
            }
            // Only value[0] is stored, so "12" writes '1'; an empty string throws
            // IndexOutOfRangeException after any missing layer or grid has already been added.
            matrix.Set(x, y, value[0]);
        }

        /// <summary>
        /// The cell's block edge digit, "0" (no edge) when the level has none there.
        /// </summary>
        public string GetFromBlockEdge(int x, int y)
        {
            if (_blockEdges == null || !_blockEdges.Contains(x, y))
            {
                // A missing grid and an out-of-range cell read alike, so HaveBlockEdgeDir treats
                // them as having no edges.
                return NO_BLOCK_EDGE.ToString();
            }
            return _blockEdges.Get(x, y).ToString();
        }

        public void SetToBlockEdge(int x, int y, string value)
        {
            if (_blockEdges == null)
            {
                // Created on first write, every cell '0', at the level's current size; as in
                // SetToLayer, only value[0] is kept.
                _blockEdges = new LevelMatrix(width, height, NO_BLOCK_EDGE);
            }
            _blockEdges.Set(x, y, value[0]);
        }

        /// <summary>
        /// Whether the cell at board index (row by row, width cells a row) has the block edge of a
        /// direction: 2, 3 and 4 are the bits 1, 2 and 4, as in Board.HaveBlockEdge. A negative
        /// index, such as a missing neighbour, has none.
        /// </summary>
        public bool HaveBlockEdgeDir(int index, int dir)
        {
            // A zero width would make the modulo below divide by zero; a direction outside 2 to 4
            // has no bit.
            if (index < 0 || width <= 0 || dir < 2 || dir > 4)
            {
                return false;
            }
            // Column is index % width and row is index / width: width 7 and index 16 give cell (2,
            // 2). A row beyond the grid reads "0"; a non-digit cell makes int.Parse throw
            // FormatException.
            int edges = int.Parse(GetFromBlockEdge(index % width, index / width));
            // Direction 2, 3 or 4 tests bit 1, 2 or 4: digit "5" (1 + 4) has edges for 2 and 4 but
            // not for 3.
            return (edges & (1 << (dir - 2))) > 0;
        }

        /// <summary>
        /// Counts the thresholds reached in order, e.g. [1000, 2000, 3000] gives 2 for 2500 and 0
        /// for 999.
        /// </summary>
        public int GetStarsForScore(int score)
        {
            // An empty list gives 0 stars for any score.
            int stars = 0;
            foreach (int threshold in starThresholds)
            {
                if (score < threshold)
                {
                    break;
                }
                stars++;
            }
            return stars;
        }

        public bool IsObjectiveType(ItemTypeId typeId)
        {
            // Presence of the key decides, whatever count the goal holds.
            return typeWinningConditions.ContainsKey(typeId);
        }

        static Dictionary<string, int> ReadMap(JSONNode data, string key)
        {
            // A missing key gives an empty map; keys are copied as written and each value is
            // converted by AsInt.
            var result = new Dictionary<string, int>();
            IDictionary<string, JSONNode> map = data.GetDictionary(key);
            if (map != null)
            {
                foreach (var pair in map)
                {
                    result[pair.Key] = pair.Value.AsInt();
                }
            }
            return result;
        }

        static Dictionary<T, int> ReadEnumMap<T>(JSONNode data, string key) where T : struct, Enum
        {
            // When two keys parse to the same enum value, the one enumerated later overwrites the
            // other.
            var result = new Dictionary<T, int>();
            foreach (var pair in ReadMap(data, key))
            {
                result[EnumUtils.ParseEnum<T>(pair.Key)] = pair.Value;
            }
            return result;
        }

        static Dictionary<string, int> WriteEnumMap<T>(IDictionary<T, int> map)
        {
            var result = new Dictionary<string, int>();
            foreach (var pair in map)
            {
                // Enum ToString gives the member name, or the number as text for a value with no
                // name.
                result[pair.Key.ToString()] = pair.Value;
            }
            return result;
        }

        static List<int> ReadInts(JSONArray array)
        {
            var result = new List<int>();
            // A missing array gives an empty list.
            if (array != null)
            {
                foreach (JSONNode value in array)
                {
                    result.Add(value.AsInt());
                }
            }
            return result;
        }

        static List<ColorId> ReadColors(JSONArray array)
        {
            var result = new List<ColorId>();
            foreach (int color in ReadInts(array))
            {
                // The cast keeps any number, whether or not it names a colour, and WriteColors
                // writes it back unchanged.
                result.Add((ColorId)color);
            }
            return result;
        }

        static List<int> WriteColors(IList<ColorId> colors)
        {
            var result = new List<int>();
            foreach (ColorId color in colors)
            {
                result.Add((int)color);
            }
            return result;
        }

        static List<ColorWinningCondition> ReadColorWinningConditions(JSONArray array)
        {
            var result = new List<ColorWinningCondition>();
            if (array != null)
            {
                foreach (JSONNode condition in array)
                {
                    result.Add(new ColorWinningCondition
                    {
                        colors = ReadColors(condition.GetCollection("colors")),
                        amount = condition.GetInt("amount"),
                    });
                }
            }
            return result;
        }

        static LevelMatrix ReadMatrix(JSONArray array)
        {
            var rows = new List<string>();
            // A missing array yields a grid built from an empty row list.
            if (array != null)
            {
                foreach (JSONNode row in array)
                {
                    rows.Add(row.AsString());
                }
            }
            return new LevelMatrix(rows);
        }
    }
}
