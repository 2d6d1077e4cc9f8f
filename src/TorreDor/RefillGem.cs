/*
 * Chooses what fills a board cell when item is refilled, and reinitialises item in place through
 * the item factory. Execute first checks whether the current tutorial step fixes the colour for
 * the cell. Otherwise GetRandomRefillType builds weighted tables from the level's spawn
 * percentages, the per-type min and max limits and the counts already on the board, and returns a
 * string key such as a type name or "Key_<colour>". Execute splits that key on '_' to choose the
 * factory call and its argument, then tags the item Refilled.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
    public class RefillGem : Command {
        [Inject]
        public Entity item { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public IItemFactory itemFactory { get; set; }
        [Inject]
        public ISettings settings { get; set; }
        [Inject]
        public IRound round { get; set; }
        [Inject]
        public ITutorial tutorial { get; set; }
        [Inject]
        public IColors colors { get; set; }
        [Inject]
        public ILevel level { get; set; }

        public override void Execute() {
            // Without a BoardPosition there is no cell to refill, so the item is not
            // reinitialised.
            if (item.GetComponent (CId.BoardPosition) == null) {
                item.GetComponent (CId.ItemType);
                return;
            }

            int boardIndex = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
            int x = board.GetGridX(boardIndex);
            int y = board.GetGridY(boardIndex);

            // A tutorial step may set the refill colour per cell; a null from GetRefillColor means
            // random refill. The id gets a "Color" prefix before lookup, so an id of "3" is looked
            // up as "Color3".
            TutorialStep step = tutorial.GetCurrentStep ();
            if (step != null) {
                string refillColorId = step.GetRefillColor (x, y);
                if (refillColorId != null) {
                    ColorId colorId = colors.GetColorId ("Color" + refillColorId);
                    itemFactory.InitNormalGem (item, boardIndex, colorId);
                    item.AddComponent (CId.TutorialColor);
                    // Refilled is added here as well as after the random refill, so every item
                    // initialised by this command carries it.
                    item.AddComponent (CId.Refilled);
                    return;
                }
            }

            // The key has the form type or type_value, and the value defaults to "0" when there is
            // no '_'. For example "Dirt_2" gives type "Dirt" and value "2", so a dirt gem with 2
            // hitpoints is created.
            var refillType = GetRandomRefillType ().Split ('_');
            var type = refillType [0];
            var value = refillType.Length > 1 ? refillType [1] : "0";
            if (type == ItemTypeId.Dirt.ToString ()) {
                int dirtHitpoint = Convert.ToInt32 (value);
                itemFactory.InitDirtGem (item, boardIndex, false, dirtHitpoint);
            } else if (type == ItemTypeId.CannonGem.ToString()) {
                // Cannon gems get a random colour and, as the last factory argument, a value from
                // SeededRandom.NextInt(6).
                itemFactory.InitCannonGem(item, boardIndex, ColorId.Random, SeededRandom.NextInt (6));
            } else if (type == ItemTypeId.Question.ToString()) {
                itemFactory.InitQuestionGem(item, boardIndex, ColorId.Random);
            } else if (type.Contains(ItemTypeId.Key.ToString())){
                int p = int.Parse((value));
                itemFactory.InitKey(item, boardIndex, (ColorId) p);
            } else {
                // Any key not matched above becomes a normal gem with ColorId.Random.
                itemFactory.InitNormalGem(item, boardIndex, ColorId.Random);
            }
            item.AddComponent (CId.Refilled);
        }

        /// <summary>
        /// Builds two tables keyed by refill key. littleKeyToBeSpawned holds types whose count on
        /// the board is below their minimum. percentagesToSpawnPool holds types between minimum and
        /// maximum, plus colour entries that share out whatever percentage is left below 100. Types
        /// at or above their maximum, and types with a percentage of 0, appear in neither table. If
        /// any under-minimum type exists, the pick comes only from that table.
        /// </summary>
        private string GetRandomRefillType() {
            var percentagesToSpawnPool = new Dictionary<string, int>();
            var littleKeyToBeSpawned = new Dictionary<string, int>();
            int percentageSum = 0;

            // entities and entitiesDirt stay null until the first Key or Dirt entry scans the
            // board. Each scan therefore runs at most once per call, and its counts in
            // entityAmountOnBoard and keyAmount are reused by later entries instead of being added
            // twice.
            IEnumerable<Entity> entities = null;
            IEnumerable<Entity> entitiesDirt = null;

            // Key counts and dirt counts share entityAmountOnBoard and are told apart by their
            // Key_ or Dirt_ prefix.
            var entityAmountOnBoard = new Dictionary<string, int>();
            var amountOnBoard = 0;
            var lockHitpoints = 0;

            var entityLockKeyIDOnBoard = "";
            var keyAmount = 0;

            foreach (var typePercentagePair in level.itemSpawnPercentages) {
                // Indexing the min and max tables assumes every type listed in
                // itemSpawnPercentages has entries there too.
                var spawnMin = level.itemSpawnMin[typePercentagePair.Key];
                var spawnMax = level.itemSpawnMax[typePercentagePair.Key];

                //Lock, bis total Key Item erstellen auf dem Board ist
                if (typePercentagePair.Value > 0 && Level.ItemType_CID_Map[typePercentagePair.Key] == CId.Key) {

                    //Anzahl der im Level zu spawnenden Key Itens wird die Anzahl variiert
                    var spawnTotalMin = level.itemTotalSpawnMin[ItemTypeId.Key.ToString()];
                    var spawnTotalMax = level.itemTotalSpawnMax[ItemTypeId.Key.ToString()];

                    List<int> indices = null;
                    // Lock covers are collected per key colour, keeping the highest lock hitpoints
                    // for each. Two colour-2 locks with 1 and 3 hitpoints leave Key_2 mapped to 3.
                    indices = board.FindItemIndicesWithComponent(LayerId.Covers, CId.Lock);
                    if (indices != null)
                    {
                        var lockPosKeyIdCountMap = new Dictionary<string, int>();
                        bool foundLockCoverOnBoard = false;
                        for (int i = 0; i < indices.Count; i++)
                        {
                            Entity lockPosition = board.GetItemAt(LayerId.Covers, indices[i]);
                            if(lockPosition.HasComponent(CId.Lock)){
                                lockHitpoints = 0;
                                foundLockCoverOnBoard = true;
                                ItemColor keyColor = lockPosition.GetComponent<ItemColor>(CId.Lock_Color);
                                Hitpoints lockHP = lockPosition.GetComponent<Hitpoints>(CId.Lock_Hitpoints);
                                entityLockKeyIDOnBoard = ItemTypeId.Key+"_"+(int)keyColor.id;
                                lockPosKeyIdCountMap.TryGetValue(entityLockKeyIDOnBoard, out lockHitpoints);
                                lockPosKeyIdCountMap[entityLockKeyIDOnBoard] = Math.Max(lockHP.amount, lockHitpoints);
                            }
                        }

                        if (foundLockCoverOnBoard)
                        {
                            if (entities == null)
                            {
                                // Counts keys on the Items layer per colour and in total.
                                // keyAmount includes every colour and is the value compared with
                                // the level-wide total limits.
                                entities = board.FindItemsWithComponent (LayerId.Items, CId.Key);
                                foreach (Entity entityKey in entities)
                                {
                                    amountOnBoard = 0;
                                    ItemColor keyColor = entityKey.GetComponent<ItemColor>(CId.ItemColor);

                                    entityLockKeyIDOnBoard = ItemTypeId.Key+"_"+(int)keyColor.id;
                                    entityAmountOnBoard.TryGetValue (entityLockKeyIDOnBoard, out amountOnBoard);
                                    entityAmountOnBoard[entityLockKeyIDOnBoard] = amountOnBoard + 1;
                                    keyAmount++;
                                }
                            }

                            // A key colour is only offered when a lock of that colour exists and
                            // fewer keys of it are on the board than that lock's hitpoints.
                            // spawnMin is capped at those hitpoints, so a lock with 2 hitpoints
                            // never requires more than 2 keys.
                            if (lockPosKeyIdCountMap.ContainsKey(typePercentagePair.Key))
                            {
                                amountOnBoard = 0;
                                lockHitpoints = 0;
                                entityAmountOnBoard.TryGetValue (typePercentagePair.Key, out amountOnBoard);
                                lockPosKeyIdCountMap.TryGetValue (typePercentagePair.Key, out lockHitpoints);
                                spawnMin = lockHitpoints < spawnMin ? lockHitpoints :  spawnMin;
                                if (amountOnBoard < lockHitpoints)
                                {
                                    // With the total key count inside [spawnTotalMin,
                                    // spawnTotalMax), the key joins the weighted pool if it is
                                    // below its own spawnMax. Below spawnTotalMin it is forced
                                    // when under its spawnMin, and at spawnTotalMax or above it is
                                    // not offered. Example: totalMin 2, one Key_2 on the board,
                                    // lock hitpoints 3 and spawnMin 2 give keyAmount 1 < 2 and
                                    // count 1 < 2, so Key_2 is forced.
                                    if (keyAmount >= spawnTotalMin && keyAmount < spawnTotalMax)
                                    {
                                        amountOnBoard = 0;
                                        entityAmountOnBoard.TryGetValue (typePercentagePair.Key, out amountOnBoard);
                                        if(amountOnBoard < spawnMax){
                                            percentagesToSpawnPool [typePercentagePair.Key] = typePercentagePair.Value;
                                            percentageSum += typePercentagePair.Value;
                                        }
                                    } else if(keyAmount < spawnTotalMin)
                                    {
                                        amountOnBoard = 0;
                                        entityAmountOnBoard.TryGetValue (typePercentagePair.Key, out amountOnBoard);
                                        if(amountOnBoard < spawnMin){
                                            littleKeyToBeSpawned[typePercentagePair.Key] = typePercentagePair.Value;
                                        }
                                    }
                                }
                            }
                        } else
                        {
                            // With no lock cover on the board, the board's fixed lock list on the
                            // Covers layer is cleared and this key type is not offered.
                            board.ClearFixedItemListWithComponent (LayerId.Covers, CId.Lock);
                        }
                    }
                } else if (typePercentagePair.Value > 0 && Level.ItemType_CID_Map[typePercentagePair.Key] == CId.Dirt) {
                    amountOnBoard = 0;
                    if (entitiesDirt == null)
                    {
                        // Dirt is counted per hitpoint value, so a Dirt_2 entry compares only
                        // against dirt items that currently have 2 hitpoints.
                        entitiesDirt = board.FindItemsWithComponent (LayerId.Items, CId.Dirt);
                        foreach (Entity entityDirt in entitiesDirt)
                        {
                            amountOnBoard = 0;
                            Hitpoints dirtHp = entityDirt.GetComponent<Hitpoints>(CId.Hitpoints);

                            entityLockKeyIDOnBoard = ItemTypeId.Dirt+"_"+dirtHp.amount;
                            entityAmountOnBoard.TryGetValue (entityLockKeyIDOnBoard, out amountOnBoard);
                            entityAmountOnBoard[entityLockKeyIDOnBoard] = amountOnBoard + 1;
                        }
                    }
                    amountOnBoard = 0;
                    entityAmountOnBoard.TryGetValue (typePercentagePair.Key, out amountOnBoard);
                    // A count below the minimum forces the type. From the minimum up to but not
                    // including the maximum, the type joins the weighted pool and its percentage
                    // is added to percentageSum. At the maximum or above it is left out.
                    if (amountOnBoard < spawnMin) {
                        littleKeyToBeSpawned[typePercentagePair.Key] = typePercentagePair.Value;
                    } else if (amountOnBoard < spawnMax) {
                        percentagesToSpawnPool[typePercentagePair.Key] = typePercentagePair.Value;
                        percentageSum += typePercentagePair.Value;
                    }
                } else if (typePercentagePair.Value > 0) {
                    var CID = Level.ItemType_CID_Map[typePercentagePair.Key];

                    // Other types are counted as every Items-layer entity carrying the component
                    // mapped to the type.
                    var allEntitiesOnBoard = board.FindItemsWithComponent (LayerId.Items, CID);
                    amountOnBoard = 0;
                    foreach (Entity typeItem in allEntitiesOnBoard)
                    {
                        amountOnBoard++;
                    }

                    if (amountOnBoard < spawnMin) {
                        littleKeyToBeSpawned[typePercentagePair.Key] = typePercentagePair.Value;
                    } else if (amountOnBoard < spawnMax) {
                        percentagesToSpawnPool[typePercentagePair.Key] = typePercentagePair.Value;
                        percentageSum += typePercentagePair.Value;
                    }
                }
            }        

            //Fill up with gems
            if (percentageSum < 100) {
                int spawnPercentageSum = 0;
                foreach (var colorPercentagePair in round.colorSpawnPercentages) {
                    spawnPercentageSum += colorPercentagePair.Value;
                }
                //normalize gem distribution and fill up the remainder
                foreach (var colorPercentagePair in round.colorSpawnPercentages) {
                    var newPercentage = colorPercentagePair.Value * (100 - percentageSum) / spawnPercentageSum;
                    percentagesToSpawnPool [colorPercentagePair.Key.ToString()] = newPercentage;
                }

            }

            // Forced types take priority, and this pick ignores the weighted pool and the colours.
            if (littleKeyToBeSpawned.Count > 0)
            {
                return round.GetRandomItem(littleKeyToBeSpawned);

            } else
            {
                return round.GetRandomItem (percentagesToSpawnPool);
            }

        }
    }
}
