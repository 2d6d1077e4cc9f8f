/*
 * Spawns an item at index from the level's spawning set. Execute picks one entry by accumulated
 * probability. Depending on its type code, it creates a gem with a cover, turns the field into a
 * creator field, creates a cannon gem or a climber, or sends any other type through the init-item
 * signal. Every entity it places or reinitialises gets item's event base delay through AddDelay,
 * so its view appears only after that delay.
 */
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
    public class SpawnItem : Command {
        [Inject]
        public int index { get; set; }
        [Inject]
        public Entity item { get; set; }
        [Inject]
        public IEntityCache repo { get; set; }
        [Inject]
        public InitItemSignal initItem { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public IGameConfig gameConfig { get; set; }
        [Inject]
        public ILevel level { get; set; }
        [Inject]
        public IItemFactory itemFactory { get; set; }
        [Inject]
        public IRound round { get; set; }

        public override void Execute ()
        {
            GameConfig.SpawingSet currentSpawingSet = gameConfig.GetSpawiningSet(level.spawningSetName);
            // A missing or empty spawning set spawns nothing.
            if (currentSpawingSet != null && currentSpawingSet.items.Count > 0 )
            {
                GameConfig.SpawingItem spawingItem = GetSpawningItem(currentSpawingSet);
                if (spawingItem != null)
                {
                    Delay delayComponent = item.GetComponent<Delay>( CId.ItemEventsBaseDelay );

                    // Types "#" and "J" put a normal gem in item's colour on the Items layer.
                    // Unless the current cover has NotBeReplacedBySpawnItem, they also add an
                    // unchained cover with the entry's hitpoints: a caged cover for "#" and a tape
                    // cover for "J". These branches and "g" and "c" read item's ItemColor, so item
                    // must carry one.
                    if (spawingItem.type == "#" ) {
                        Entity gemEntity = repo.CreateEntity();
                        itemFactory.InitNormalGem( gemEntity, index, item.GetComponent<ItemColor>( CId.ItemColor ).id );
                        AddDelay( gemEntity, delayComponent);
                        board.SetItemAt(LayerId.Items, gemEntity, index );

                        if ( !board.GetItemAt(LayerId.Covers, index).HasComponent(CId.NotBeReplacedBySpawnItem) )
                        {
                            Entity caged = repo.CreateEntity();
                            bool cageChained = false;
                            itemFactory.InitCagedCover( caged, index, cageChained, spawingItem.hitpoints , "SpawnItemCommand");
                            AddDelay( caged, delayComponent);
                            board.SetItemAt(LayerId.Covers, caged, index );
                            // The objective amount starts at 0, and RemoveAndScoreItem raises it
                            // to at least 1 when the entity is removed.
                            caged.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
                        }

                    } else if(spawingItem.type == "J" ) {
                        Entity gemEntity = repo.CreateEntity();
                        itemFactory.InitNormalGem( gemEntity, index, item.GetComponent<ItemColor>( CId.ItemColor ).id );
                        AddDelay( gemEntity, delayComponent);
                        board.SetItemAt(LayerId.Items, gemEntity, index );

                        if ( !board.GetItemAt(LayerId.Covers, index).HasComponent(CId.NotBeReplacedBySpawnItem) )
                        {
                            Entity tapeTimer = repo.CreateEntity();
                            bool timerChained = false;
                            itemFactory.InitTapeCover( tapeTimer, index, timerChained, spawingItem.hitpoints , "SpawnItemCommand");
                            AddDelay( tapeTimer, delayComponent);
                            board.SetItemAt(LayerId.Covers, tapeTimer, index );
                            tapeTimer.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
                        }

                    } else if(spawingItem.type == "CC" ) {
                        // For "CC" the cell's item becomes empty, and the existing field entity is
                        // reinitialised in place as a creator field with the entry's hitpoints.
                        Entity emptyEntity = repo.CreateEntity();
                        itemFactory.InitEmptyItem(emptyEntity, index, LayerId.Items );
                        AddDelay( emptyEntity, delayComponent);
                        board.SetItemAt(LayerId.Items, emptyEntity, index );

                        Entity fieldEntity = board.GetItemAt(LayerId.Fields, index);
                        itemFactory.InitCreatorFields(fieldEntity, index, false, spawingItem.hitpoints );
                        AddDelay( fieldEntity, delayComponent );
                        fieldEntity.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;

                    } else if(spawingItem.type == "g" ) {
                        Entity cannonGemEntity = repo.CreateEntity();
                        // Cannon gems spawned here take item's colour and a fixed 7 as the last
                        // factory argument.
                        itemFactory.InitCannonGem( cannonGemEntity, index, item.GetComponent<ItemColor>( CId.ItemColor ).id, 7 );
                        AddDelay( cannonGemEntity, delayComponent);
                        board.SetItemAt(LayerId.Items, cannonGemEntity, index );
                        cannonGemEntity.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
                    }else if(spawingItem.type == "c") {
                        Entity climber = repo.CreateEntity();
                        itemFactory.InitClimber( climber, index, item.GetComponent<ItemColor>( CId.ItemColor ).id );
                        AddDelay( climber, delayComponent);
                        board.SetItemAt(LayerId.Items, climber, index );
                        climber.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
                    }
                    else {
                        // Any other code is passed as the type to the init-item signal, with the
                        // entry's hitpoints and initFromLevelData false.
                        Entity entity = repo.CreateEntity();
                        initItem.Dispatch(entity, spawingItem.type, index, new InitItemOptionsVO{
                            hitpoints = spawingItem.hitpoints,
                            initFromLevelData = false
                        });
                        AddDelay(entity, delayComponent );
                        board.SetItemAt(LayerId.Items, entity, index );
                        entity.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Only a positive delay changes anything: AddItemView is replaced by a DelayedAddItemView
        /// that counts down that delay. An example is the 0.6 s that RemoveAndScoreItem sets as
        /// ItemEventsBaseDelay on Question and IceCream items. Without a delay the entity keeps its
        /// normal AddItemView.
        /// </summary>
        private static void AddDelay(Entity item, Delay delayComponent) {
            if ( delayComponent != null && delayComponent.delay > 0) {
                item.RemoveComponent(CId.AddItemView);
                DelayedAddItemView delayedAddItemView = item.AddComponent<DelayedAddItemView>(CId.DelayedAddItemView);
                delayedAddItemView.timeLeft = delayComponent.delay;
            }
        }

        /// <summary>
        /// Picks by cumulative weights: the last item's accumulatedProbability is the total, and a
        /// value is drawn with SeededRandom.NextInt of that total. The first item whose accumulated
        /// value exceeds the draw wins, so with totals 20, 50, 100 a draw of 35 selects the second
        /// item. The values must rise from item to item, and null is returned when no item exceeds
        /// the draw.
        /// </summary>
        private static GameConfig.SpawingItem GetSpawningItem(GameConfig.SpawingSet spawningSet) {

            int randomTypeIdx = SeededRandom.NextInt(spawningSet.items[spawningSet.items.Count-1].accumulatedProbability);

            GameConfig.SpawingItem spawingItem = null;

            GameConfig.SpawingItem item = null;
            for (int i = 0; i < spawningSet.items.Count; i++) {
                item = spawningSet.items[i];
                if (randomTypeIdx < item.accumulatedProbability) {
                    spawingItem = item;
                    break;
                }
            }
            return spawingItem;
        }
    }
}
