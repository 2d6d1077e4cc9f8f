/*
 * Removes item from the board, marks it for scoring and puts either a spawned item or a blank
 * placeholder in its cell. An item spawns something when options.spawnItem is set and it has
 * SpawnItem, or whenever it has SpawnItemByChangeType. The spawn goes to the custom spawn signal
 * for a spawn set, is built here from a one-letter code, or goes to the general spawn signal.
 * Otherwise the cell gets an empty item, a normal field or a none item, depending on the layer.
 * Finally the item is flagged for removal and scoring, and with options.removeView its view is
 * taken down after a delay.
 */
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor {
    public class RemoveAndScoreItem : Command {
        /// <summary>
        /// Per-call switches: removeView allows Execute to take down the view, and spawnItem allows
        /// a SpawnItem component to trigger a spawn.
        /// </summary>
        public class Options {
            public bool removeView;
            public bool spawnItem;
        }

        [Inject]
        public Entity item { get; set; }
        [Inject]
        public RemoveAndScoreItem.Options options { get; set; }
        [Inject]
        public IEntityCache repo { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public IItemFactory itemFactory { get; set; }
        [Inject]
        public SpawnItemSignal spawnItemSignal { get; set; }
        [Inject]
        public CustomSpawnItemSignal customSpawnItemSignal { get; set; }
        [Inject]
        public IRound round { get; set; }
        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }
        [Inject]
        public AddMovesFlyUISignal addMovesFlyUI { get; set; }

        public override void Execute() {
            BoardPosition boardPosition = item.GetComponent<BoardPosition> (CId.BoardPosition);
            int index = boardPosition.index;
            LayerId layerId = boardPosition.layerId;

            if ((options.spawnItem && item.HasComponent (CId.SpawnItem)) ||
                item.HasComponent (CId.SpawnItemByChangeType)) {
                ItemType itemType = item.GetComponent<ItemType> (CId.ItemType);
                // Question and IceCream items get a 0.6 s base delay for their item events before
                // their spawn is dispatched.
                if (itemType.id == ItemTypeId.Question || itemType.id == ItemTypeId.IceCream) {
                    item.EnsureComponent<Delay> (CId.ItemEventsBaseDelay).delay = 0.6f;
                }
                if (item.HasComponent (CId.SpawnSet)) {
                    SpawnSet ss = item.GetComponent<SpawnSet> (CId.SpawnSet);
                    string spawnSetName = ss.spawnSetName;
                    customSpawnItemSignal.Dispatch (index, item, spawnSetName);
                } else if (item.HasComponent(CId.SpawnItemByType) || item.HasComponent(CId.SpawnItemByChangeType)) {
                    // The removed item's DelayDestroy becomes 0.5 s, and that value is read at the
                    // end of Execute when its view is removed.
                    item.EnsureComponent<Delay>(CId.DelayDestroy).delay = 0.5f;
                    var spawnGemEntity = repo.CreateEntity();
                    var spawnItem = "";

                    if (item.HasComponent(CId.SpawnItemByChangeType)) {
                        SpawnItemByChangeType spawnItemByChangesType = item.GetComponent<SpawnItemByChangeType>(CId.SpawnItemByChangeType);
                        // SpawnItemByChangeType cycles through its ids by stepCount: with three
                        // ids and stepCount 5, it takes index 5 % 3 = 2.
                        spawnItem = spawnItemByChangesType.spawnItemIDs[spawnItemByChangesType.stepCount % spawnItemByChangesType.spawnItemIDs.Count];
                    } else {
                        spawnItem = item.GetComponent<SpawnItemByType>(CId.SpawnItemByType).spawnItemID;
                    }

                    // Each single-letter code selects one factory call, and the colour-specific
                    // calls use the colour fixed here.
                    if (spawnItem == "p") {
                        itemFactory.InitColorBomb(spawnGemEntity, index, ColorId.Color5);
                    } else if (spawnItem == "h") {
                        itemFactory.InitColorBullet(spawnGemEntity, index, ColorId.Color4);
                    } else if (spawnItem == "l") {
                        itemFactory.InitColorRainbow(spawnGemEntity, index, ColorId.Color0);
                    } else if (spawnItem == "y") {
                        itemFactory.InitColorTribullet(spawnGemEntity, index, ColorId.Color2);
                    } else if (spawnItem == "t") {
                        itemFactory.InitColorStar(spawnGemEntity, index, ColorId.Color3);
                    } else if (spawnItem == "b") {
                        itemFactory.InitBomb(spawnGemEntity, index);
                    } else if (spawnItem == "s") {
                        itemFactory.InitBullet(spawnGemEntity, index);
                    } else if (spawnItem == "S") {
                        itemFactory.InitBulletStar(spawnGemEntity, index);
                    } else if (spawnItem == "Z") {
                        itemFactory.InitBulletBomb(spawnGemEntity, index);
                    } else if (spawnItem == "r") {
                        itemFactory.InitRainbow(spawnGemEntity, index);
                    } else if (spawnItem == "H") {
                        itemFactory.InitAddMoves(spawnGemEntity, index, 1, false);
                    }

                    // The new entity takes the cell at once with an objective amount of 0. Its
                    // view is held back 0.6 s by replacing AddItemView with DelayedAddItemView.
                    board.SetItemAt(LayerId.Items, spawnGemEntity, index);
                    spawnGemEntity.AddComponent<RegisterObjective>(CId.RegisterObjective).amount = 0;

                    spawnGemEntity.RemoveComponent(CId.AddItemView);
                    spawnGemEntity.EnsureComponent<DelayedAddItemView>(CId.DelayedAddItemView).timeLeft = 0.6f;
                } else {
                    spawnItemSignal.Dispatch (index, item);
                }
            } else {
                // No item to be spawned, so we create an empty item
                var blankEntity = repo.CreateEntity ();
                if (layerId == LayerId.Items) {
                    itemFactory.InitEmptyItem (blankEntity, index, layerId);
                } else if (layerId == LayerId.Fields) {
                    // Removing a field leaves a normal field behind. Its view waits for the
                    // removed field's base delay, or 0 when there is none, but BackgroundField and
                    // Creator show theirs at once.
                    itemFactory.InitNormalField (blankEntity, index);
                    HandleContainedItem (index);
                    Delay delay = item.GetComponent<Delay> (CId.ItemEventsBaseDelay);
                    float delayDelete = delay != null ? delay.delay : 0;

                    blankEntity.RemoveComponent (CId.AddItemView);
                    ItemType type = item.GetComponent<ItemType> (CId.ItemType);
                    if (type != null) {
                        if (type.id == ItemTypeId.BackgroundField || type.id == ItemTypeId.Creator)
                            delayDelete = 0f;
                    }

                    blankEntity.AddComponent<DelayedAddItemView> (CId.DelayedAddItemView).timeLeft = delayDelete;
                } else {
                    // Layers other than Items and Fields get a none item.
                    itemFactory.InitNoneItem (blankEntity, index, layerId);
                }
                board.SetItemAt (layerId, blankEntity, index);
            }

            // The removed entity can take no further damage, and its objective amount is raised to
            // at least 1: 0 becomes 1 while 3 stays 3. PreventScoring skips only the ToBeScored
            // tag.
            item.PreventComponent(CId.Damage);
            item.EnsureComponent(CId.ToBeRemoved);
            RegisterObjective register = item.EnsureComponent<RegisterObjective>(CId.RegisterObjective);
            register.amount = Mathf.Max(1, register.amount);
            if (!item.HasComponent(CId.PreventScoring)) {
                item.EnsureComponent<ToBeScored>(CId.ToBeScored);
            }
            if (options.removeView && item.HasComponent(CId.ViewComponent)) {
                item.PreventComponent(CId.AddItemView);
                ViewComponent viewComponent = item.RemoveComponent<ViewComponent>(CId.ViewComponent);
                if (viewComponent.view != null) {

                    // Items with AddMovesByHit send their moves to the UI. The cell's screen
                    // position is raised by 1.4, mapped through the main camera to screen space
                    // and then to UI camera world space with z set to 0, and the fly effect starts
                    // there. The component is then removed so the effect is sent once.
                    if (item.HasComponent(CId.AddMovesByHit))
                    {
                        AddMovesComponent addMovesComponent = item.EnsureComponent<AddMovesComponent>(CId.AddMoves);
                        int boardIndex = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
                        Vector2 addMovesUIPos = board.GetScreenPos (boardIndex);
                        addMovesUIPos.y += 1.4f;
                        Vector3 spawnPos = UICamera.mainCamera.ScreenToWorldPoint( Camera.main.WorldToScreenPoint(addMovesUIPos) );
                        spawnPos.z = 0f;
                        addMovesFlyUI.Dispatch(spawnPos, addMovesComponent.moves, round, updateGameUI );
                        item.RemoveComponent(CId.AddMovesByHit);
                    }

                    // The view is removed after the DelayDestroy delay, which is 0.5 s when a
                    // typed spawn set it above.
                    viewComponent.view.Remove (item.EnsureComponent<Delay>(CId.DelayDestroy).delay);
                }
            }
        }

        // alle Checks, die sich auf den Inhalt eines Feldes
        // beziehen, müssen vor dem Ausführen dieses Commands
        // abgeschlossen sein - field in anderer scope kann sein
        // dass die dicts im board noch nicht geupdatet sind
        private void HandleContainedItem(int index) {
            // The entity already on the Items layer at this cell is reinitialised in place as an
            // empty item when its type is Empty or Window, rather than being replaced.
            Entity item = board.GetItemAt (LayerId.Items, index);
            if (item.HasComponent (CId.ItemType)) {
                if (item.GetComponent<ItemType> (CId.ItemType).id == ItemTypeId.Empty || item.GetComponent<ItemType> (CId.ItemType).id == ItemTypeId.Window) {
                    itemFactory.InitEmptyItem (item, index, LayerId.Items);
                }
            }
        }

    }
}
