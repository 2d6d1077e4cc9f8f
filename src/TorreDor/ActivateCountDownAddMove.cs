/*
 * Resolves every active countdown boss on the board in one pass. For each Items-layer item with an
 * active CountDownAddMoves, it clears the flag, lowers the count and records a CountDown event. It
 * then replaces at most one randomly chosen plain gem with a new add-moves item thrown from the
 * boss's cell. A boss whose count reaches zero is marked for destruction. Afterwards play moves to
 * item handling if any boss died, or prepares the next move otherwise.
 */
using System;
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateCountDownAddMove : Command
    {
        /// <summary>
        /// Flight time in seconds for each thrown item, passed to MoveItemTo.
        /// </summary>
        const float DURATION = 0.8f;

        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public DelayMoveItemToSignal delayMoveItemTo { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IEntityCache itemCache { get; set; }

        [Inject]
        public RemoveAndScoreItemSignal removeAndScore { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ResetItemSignal resetItem { get; set; }

        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }

        [Inject]
        public IEntityCache entityCache { get; set; }

        [Inject]
        public IColors colors { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public PrepareNextMoveSignal prepareNextMove { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public HitItemSignal hitItem { get; set; }

        [Inject]
        public EnterHandleItemsSignal enterHandleItems { get; set; }

        public override void Execute ()
        {
            int dropCount = 0;
            // Works on a snapshot of the board indices rather than on the board's own collection.
            var indices = new List<int> (board.allIndices);
            var isBossDead = false;

            for (int i = 0; i < indices.Count; i++) {
                var fromIndex = indices [i];
                var bossItem = board.GetItemAt (LayerId.Items, fromIndex);
                if (bossItem.HasComponent (CId.CountDownAddMoves)) {    
                    CountDownAddMoves countDownAddMoves = bossItem.GetComponent<CountDownAddMoves> (CId.CountDownAddMoves);
                    if (countDownAddMoves.active) {   
                        // Clearing the flag consumes this activation, so later calls skip the boss
                        // until the flag is set again.
                        countDownAddMoves.active = false;
                        countDownAddMoves.count--;

                        var itemEvents = bossItem.EnsureComponent<ItemEvents> (CId.ItemEvents);
                        var itemEvent = new ItemEvents.Event (){ id = ItemEventId.CountDown};
                        itemEvents.events.Add (itemEvent);
                        // The option is written after the event is added, but it is the same event
                        // object, so the stored event still carries the decremented count.
                        itemEvent.options ["count_down"] = countDownAddMoves.count;
                        // Candidates are gathered again for each boss, after earlier bosses in
                        // this pass have already removed their targets from the board.
                        IEnumerable<Entity> allNormalGems = board.FindItemsWithComponent (LayerId.Items, CId.ItemColor);
                        var allValidIndices = new List<int> ();
                        GetNormalGems (allNormalGems, allValidIndices);
                        var delay = 0.0f;
                        // Runs at most once, so each activation throws a single item. The loop
                        // stops early when no candidate cell is left.
                        for (int k = 0; k < 1; k++) {
                            if (allValidIndices.Count == 0) {
                                break;
                            }
                            // Unity's integer Range excludes the upper bound, so this always picks
                            // a valid list position.
                            int index = UnityEngine.Random.Range (0, allValidIndices.Count);
                            int targetIndex = allValidIndices [index];
                            allValidIndices.RemoveAt (index);

                            dropCount++;

                            var targetItem = board.GetItemAt (LayerId.Items, targetIndex);
                            // The old gem is reset and taken off the Items layer before the new
                            // item is created, which frees the target cell for it.
                            resetItem.Dispatch (targetItem);
                            board.RemoveItem (LayerId.Items, targetIndex);

                            int hitpoints_i = 1;
                            //probability
                            int index_i = UnityEngine.Random.Range (0, countDownAddMoves.probability [2]);
                            int index_i_i = 0;
                            // Hitpoints become the 1-based position of the first threshold not
                            // below the roll. For example, with thresholds 50, 80, 100 a roll of
                            // 60 passes 50 and stops at 80, giving 2. The roll is always under the
                            // third threshold, so the result is 1, 2 or 3.
                            foreach (var threshold in countDownAddMoves.probability) {
                                index_i_i++;
                                if (index_i <= threshold) {
                                    hitpoints_i = index_i_i;
                                    break;
                                }
                            }


                            Entity item = InitItems (fromIndex, targetIndex, hitpoints_i);
                            moveItemTo.Dispatch (item, targetIndex, DURATION, false);
                            Moving throwing = item.GetComponent<Moving> (CId.Moving);
                            // Delay is 0 here because the loop runs once. The Throw event below
                            // uses the same delay, so it lines up with the flight.
                            throwing.delay = delay;
                            throwing.equation = Alsanor.Utils.Equations.SineEaseOut;

                            var itemEvents_i = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
                            var showItemEvent = new ItemEvents.Event (){ id = ItemEventId.Throw };
                            showItemEvent.delay = delay;
                            itemEvents_i.events.Add (showItemEvent);


                            delay += settings.bossItemSpawnDelay;
                        }

                        // At zero or below, the boss is forced to die: its destroy flag is set,
                        // its hitpoints are zeroed and it is made Dissolvable.
                        if (countDownAddMoves.count <= 0) {
                            isBossDead = true;
                            var damageComponent = bossItem.EnsureComponent<Damage> (CId.Damage);
                            damageComponent.destroy = true;
                            bossItem.EnsureComponent<Hitpoints> (CId.Hitpoints).amount = 0;
                            bossItem.AddComponent (CId.Dissolvable);
                        }
                    }
                }
            }
            // One dead boss is enough to hand control to item handling.
            if (isBossDead) {
                enterHandleItems.Dispatch ();
            } else {
                prepareNextMove.Dispatch ();
            }
        }

        /// <summary>
        /// Appends the indices of replaceable gems to the caller's list without clearing it. A gem
        /// needs a board position, Eatable and ItemColor, and must pass the item helper's
        /// stop-destroying and no-change-colour checks. It also needs a Default-type Covers item
        /// and must not sit on an Exit field.
        /// </summary>
        protected void GetNormalGems (IEnumerable<Entity> normalEneites, List<int> allValidIndices)
        {
            foreach (var item in normalEneites) {
                var boardposition = item.GetComponent<BoardPosition> (CId.BoardPosition);
                if (boardposition != null && item.HasComponent (CId.Eatable)
                    && item.HasComponent (CId.ItemColor) && !itemHelper.IsStopDestroying (boardposition.index)
                    && !itemHelper.IsNoChangeColor (boardposition.index)) {
                    //is empty grid
                    ItemType itemType = null;
                    var dirtItem = board.GetItemAt (LayerId.Covers, boardposition.index);
                    // With no Covers item, itemType stays null and the cell is rejected.
                    if (dirtItem != null) {
                        itemType = dirtItem.GetComponent<ItemType> (CId.ItemType);
                    }
                    if (itemType != null && itemType.id == ItemTypeId.Default
                        && !board.GetItemAt (LayerId.Fields, boardposition.index).HasComponent (CId.Exit)) {
                        allValidIndices.Add (boardposition.index);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a fresh entity from the cache and has the factory set it up as an add-moves item
        /// at the source cell, with the rolled hitpoints.
        /// </summary>
        private Entity InitItems (int sourceIndex, int targetIndex, int hitpoints)
        {

            Entity item = entityCache.CreateEntity ();
            itemFactory.InitAddMoves (item, sourceIndex, hitpoints, false);
            return item;
        }
    }
}
