/*
 * Parses boss definitions and named spawning sets from JSON and serves them by name. Update reads
 * the bosses array first and then the spawning sets, and each pass replaces its previous list
 * wholesale. JSON type names are translated through two fixed tables: boss ammo names map to a
 * board code and layer, and spawning item names map to a board code, with unknown spawning names
 * dropped. Lookups by name scan linearly and return null when nothing matches. They need Update to
 * have run, because the lists start unset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class GameConfig : IGameConfig
	{
        private const string BOSSES_KEY = "bosses";
        private const string HITPOINTS_KEY = "hitpoints";
        private const string INTERVAL_KEY = "interval";
        private const string NAME_KEY = "name";
        private const string ATTACK_KEY = "attack";
        private const string STUNNED_ATTACK_KEY = "stunedattack";
        private const string STUNNED_ATTACK_INTERVAL = "interval";
        private const string AMMO_KEY = "ammo";
        private const string TYPE_KEY = "type";
        private const string ANIMATION_KEY = "animation";
        private const string AMOUNT_KEY = "amount";
        private const string PROBABILITY_KEY = "probability";
        private const string PATTERN_KEY = "pattern";
        /// <summary>
        /// The key is spelled "spawingSets"; it names both the top-level array and the set name
        /// inside a boss's stunned-attack node.
        /// </summary>
        private const string SPAWNING_SETS_KEY = "spawingSets";
        private const string ITEMS_KEY = "items";

        public List<BossData> bosses { get; private set; }

        public void Update(JSONNode data)
        {
            UpdateBoss(data.GetCollection(BOSSES_KEY));

            UpdateSpawningSets(data.GetCollection(SPAWNING_SETS_KEY));
        }

        private IList<SpawingSet> _spawningSets;
        public class SpawingItem
        {
            public string type;
            public int probability;
            public int hitpoints;
            /// <summary>
            /// Running total of probability up to and including this item within its set.
            /// </summary>
            public int accumulatedProbability;
            public string animation;
        }

        public class SpawingSet
        {
            public string name;
            public List<SpawingItem> items = new List<SpawingItem>();
        }

        private void UpdateSpawningSets(IList<JSONNode> data)
        {
            _spawningSets = new List<SpawingSet>();
            foreach (var json in data)
            {
                JSONArray arrayOfItems = json.GetCollection(ITEMS_KEY);

                List<SpawingItem> items = GetSpawingItems(arrayOfItems);

                _spawningSets.Add(new SpawingSet()
                {
                    name = json.GetString(NAME_KEY),
                    items = items
                });
            }
        }

        private List<SpawingItem> GetSpawingItems(IList<JSONNode> data)
        {

            List<SpawingItem> items = new List<SpawingItem>();
            int accumulatedProbability = 0;
            foreach (JSONNode json in data)
            {
                string type;
                string jsonType = json.GetString(TYPE_KEY);
                int probability = json.GetInt(PROBABILITY_KEY);
                string animation = json.GetString(ANIMATION_KEY);
                // The total grows before the type lookup, so an unrecognised type still takes up
                // its share of the range without producing an item. Probabilities 20 (unknown
                // type) and 30 leave one item with accumulatedProbability 50.
                accumulatedProbability += probability;

                // Types missing from _itemTypes are skipped silently.
                if (_itemTypes.TryGetValue(jsonType, out type))
                {
                    items.Add(new SpawingItem()
                        {
                            type = type,
                            hitpoints = json.GetInt(HITPOINTS_KEY),
                            probability = probability,

                            animation = animation, accumulatedProbability = accumulatedProbability
                        });
                }
            }

            return items;
        }

        /// <summary>
        /// Returns the first set with this name, or null.
        /// </summary>
        public SpawingSet GetSpawiningSet(string name)
        {
            SpawingSet spawingSet = null;
            foreach (var s in _spawningSets)
            {
                if (s.name == name)
                {
                    spawingSet = s;
                    break;
                }
            }
            return spawingSet;
        }
        /// <summary>
        /// Builds a new list of set names, in JSON order, on each read.
        /// </summary>
        public List<string> availableSpawningSets
        {
            get
            {
                List<string> available = new List<string>();
                foreach (var spawingSet in _spawningSets)
                {
                    available.Add(spawingSet.name);
                }
                return available;
            }
        }

        public void UpdateBoss(IList<JSONNode> data)
        {
            this.bosses = new List<BossData>();
            foreach (var json in data)
            {
                BossData bossData = new BossData();
                bossData.hitpoints = json.GetInt(HITPOINTS_KEY);
                bossData.interval = json.GetInt(INTERVAL_KEY);
                bossData.name = json.GetString(NAME_KEY);
                bossData.pattern = json.GetString(PATTERN_KEY);
                bossData.attacks = new List<AttackData>();
                // The stunned-attack fields stay at zero and null when the boss has no such node.
                if (json.HasKey(STUNNED_ATTACK_KEY))
                {
                    JSONNode stunnedAttackNode = json.GetNode(STUNNED_ATTACK_KEY);
                    bossData.stunned_attack_amount = stunnedAttackNode.GetInt(AMOUNT_KEY);
                    bossData.stunned_attack_interval = stunnedAttackNode.GetInt(INTERVAL_KEY);
                    // Reads the set name under the same key as the top-level spawning sets array.
                    bossData.stunned_attack_spawingset = stunnedAttackNode.GetString(SPAWNING_SETS_KEY);
                }

                // The boss is added before its attacks are read; the attacks list is filled
                // through the same reference, so the stored entry ends up complete.
                bosses.Add(bossData);
                foreach (JSONNode attackJson in json.GetCollection(ATTACK_KEY))
                {
                    AttackData attackData = new AttackData();
                    // Each attack keeps its raw probability; unlike spawning items, no running
                    // total is built here.
                    attackData.probability = attackJson.GetInt(PROBABILITY_KEY);
                    attackData.ammo = new List<AmmoData>();
                    bossData.attacks.Add(attackData);

                    foreach (JSONNode ammoJson in attackJson.GetCollection(AMMO_KEY))
                    {
                        // Lower-cased so that the match against bossTypes, whose names are all
                        // lower case, ignores the JSON's casing.
                        string name = ammoJson.GetString(TYPE_KEY).ToLower();
                        // An unknown name yields a default BossType, so the ammo gets a null type
                        // and the default LayerId.
                        BossType bossType = GetBossTypeFromName(name);

                        AmmoData ammoData = new AmmoData();
                        ammoData.amount = ammoJson.GetInt(AMOUNT_KEY);
                        ammoData.hitpoints = ammoJson.GetInt(HITPOINTS_KEY);
                        ammoData.type = bossType.type;
                        ammoData.layer = bossType.layerId;


                        attackData.ammo.Add(ammoData);
                    }
                }
            }
        }

        private BossType GetBossTypeFromName(string name)
        {
            for (int i = 0; i < bossTypes.Count; i++)
            {
                BossType bossType = bossTypes[i];
                if (bossType.name == name)
                    return bossType;
            }
            return default(BossType);
        }

        private struct BossType
        {
            public string type;
            public LayerId layerId;
            public string name;
        }

        /// <summary>
        /// Maps lower-case ammo names to the board code and layer stored on each AmmoData.
        /// </summary>
        private List<BossType> bossTypes = new List<BossType>()
        {
            new BossType() { name = "fishcan", type = "=", layerId = LayerId.Items },
            new BossType() { name = "dirt", type = "d", layerId = LayerId.Items },
            new BossType() { name = "cheese", type = "V", layerId = LayerId.Items },
            new BossType() { name = "cage", type = "#", layerId = LayerId.Covers },
            new BossType() { name = "tape", type = "J", layerId = LayerId.Covers },
            new BossType() { name = "creator", type = "C", layerId = LayerId.Fields },
            new BossType() { name = "ican", type = "i", layerId = LayerId.Items },
            new BossType() { name = "question", type = "Q", layerId = LayerId.Items },

        };

        /// <summary>
        /// Maps spawning item names, matched exactly and case-sensitively, to the board code stored
        /// in SpawingItem.type.
        /// </summary>
        private Dictionary<string, string> _itemTypes = new Dictionary<string, string>()
        {
{"Line Droid","s"}
,{"Ring Droid","b"}
,{"Rainbow Droid","r"}
,{"Star Droid","S"}
,{"Tri Droid","Z"}
,{"Double Ring Droid","B"}
,{"Ring Rainbow Droid","Y"}
,{"Line Rainbow Droid","X"}
,{"Double Rainbow Droid","R"}
,{"Fish Can","="}
,{"Cage","#"}
,{"Tape","J"}
,{"Viral","V"}
,{"Dirt","d"}
,{"Iron Can","i"}
,{"Cloud","CC"}
,{"Canon","g"}
,{"Climber","c"}
,{"AddMove","H"}
,{"LineCountBomb","D" }
,{"RoundCountBomb","F" }
,{"TriLineCountBomb","I" }
,{"StarCountBomb","h"}
,{"RainbowCountBomb","j"}
};

        /// <summary>
        /// Linear scan that returns the first boss with this name, or null; bosses is null until
        /// Update has run.
        /// </summary>
        public BossData GetBoss(string name)
        {
            for (int i = 0; i < bosses.Count; i++)
            {
                BossData b = bosses[i];
                if (b.name == name)
                    return b;
            }
            return null;
        }
    }

    public class BossData
    {
        public string name;
        public int hitpoints;
        public int interval;
        public string pattern;
        public List<AttackData> attacks;
        public int stunned_attack_amount;
        public int stunned_attack_interval;
        public string stunned_attack_spawingset;
        /// <summary>
        /// Fixed set of four BoardNeighbors offsets given to every boss, starting with NONE.
        /// </summary>
        public int[] partOffsets = new int[] { BoardNeighbors.NONE, BoardNeighbors.SOUTH_WEST, BoardNeighbors.SOUTH, BoardNeighbors.SOUTH_EAST };
    }

    public class AttackData
    {
        public List<AmmoData> ammo;
        public int probability;
    }

    public class AmmoData
    {
        public int hitpoints;
        public int amount;
        public string type;
        public LayerId layer;
    }
}
