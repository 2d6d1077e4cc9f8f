/*
 * Resolves one activated exploding piece per processed entity, then hits every piece in its blast.
 * Process hits all layers of the bomb's own cell, then walks the cells within its radius, ring
 * list by ring list, skipping cells shadowed by a blocker in the first list, and hits their layers
 * as collateral. CollectHittableItems decides which pieces in a cell are reachable. HitCollateral
 * either defers a piece with a trigger event or passes it to HitItem, which marks damage or
 * activation and appends per-piece events to the piece's ItemEvents list. After the hits, Process
 * queues animation, events and sound, then either re-arms the bomb or marks it destroyed.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class ExplodingSystem : Hex4System
    {
        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public HitCollateralSignal hitCollateral { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IAnimationHelper animationHelper { get; set; }

        [Inject]
        public HitBossSignal hitBoss { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public AddMovesSignal addMoves { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public AddMovesFlyUISignal addMovesFlyUI { get; set; }

        [Inject]
        public ActivateElementBottleHitSignal activateElementBottleHit { get; set; }

        /// <summary>
        /// Component ids that Process reads from every entity it receives: board position,
        /// Exploding and Activated.
        /// </summary>
        protected override int[] GetTypeIds() {
            return new int[] { CId.BoardPosition, CId.Exploding, CId.Activated };
        }

        protected override void Process(Entitas.Entity item) {
            item.PreventComponent(CId.AutoMerging);

            Exploding exploding = item.GetComponent<Exploding>(CId.Exploding);

            int index = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
            // The bomb's own cell uses HitAllLayers, not the collateral path, so CollateralDelay
            // pieces there are hit directly and SpawnItem pieces get the bomb's destroy flag.
            HitAllLayers(index, exploding.destroyAllLayers);
            // The use is counted before the re-arm check below: amount 1 drops to 0 and ends the
            // bomb, while amount 3 drops to 2 and re-triggers it.
            exploding.amount--;
            
            // The outer list is walked in order, and only entries of its first list (i == 0) can
            // cast a shadow, so shadowed cells in later lists are always recorded before they are
            // visited.
            IList<IList<int>> neighborSlotsInRadius = board.GetNeighborIndicesInRadius(index, exploding.radius);

            HashSet<int> ignoredIndices = new HashSet<int>();
            List<int> hitIndices = new List<int>();
            for (int i = 0; i < neighborSlotsInRadius.Count; i++) {
                IList<int> slots = neighborSlotsInRadius[i];
                for (int j = 0; j < slots.Count; j++) {
                    int neighborIndex = slots[j];

                    // A blocker in the first list is itself still hit, because the ignore check
                    // comes after it. It shields three cells beyond it: straight on along the
                    // blast direction and the two directions beside that one.
                    if (board.GetItemAt(LayerId.Items, neighborIndex).HasComponent(CId.BlockShootingAndExplosions) && i == 0) {

                        int dir = board.GetDirection(index, neighborIndex);
                        // Adding 6 keeps the result non-negative, so direction 0 gives left 5 and
                        // right 1.
                        int dirLeft = (dir - 1 + 6) % 6;
                        int dirRight = (dir + 1) % 6;

                        ignoredIndices.Add(board.GetNeighborIndex(neighborIndex, dir));
                        ignoredIndices.Add(board.GetNeighborIndex(neighborIndex, dirLeft));
                        ignoredIndices.Add(board.GetNeighborIndex(neighborIndex, dirRight));
                    }

                    if (ignoredIndices.Contains(neighborIndex)) {
                        continue;
                    }
                    // hitIndices gathers only cells that were actually hit, leaving out the bomb's
                    // own cell and every shadowed cell.
                    HitCollateralAllLayers (neighborIndex, exploding.destroyAllLayers);
                    hitIndices.Add(neighborIndex);
                }
            }

            passiveSkillDataPerRound_Game.UpdateBombFlag();
            hitBoss.Dispatch(hitIndices, hitIndices.Count, true);

            float baseDelay = 0f;
            // This one base delay is shared by the animation, the Activated and Triggered events
            // and the sound, so they stay in step.
            if (item.HasComponent(CId.ItemEventsBaseDelay)) {
                baseDelay = item.GetComponent<Delay>(CId.ItemEventsBaseDelay).delay;
            }
            animationHelper.AddDelayedAnimation(index, hitIndices, settings.bombAnimationDelay, baseDelay);

            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.Activated };
            e.delay = baseDelay;
            itemEvents.events.Add(e);

            // Uses remain: Activated is swapped for Triggered, so the entity no longer has all
            // three required components. Damage is removed so the bomb survives, and the Triggered
            // event is inserted ahead of Activated in the list.
            if (exploding.amount > 0) {
                ItemEvents.Event triggerEvent = new ItemEvents.Event { id = ItemEventId.Triggered };
                triggerEvent.delay = baseDelay;
                itemEvents.events.Insert(0, triggerEvent);
                item.RemoveComponent(CId.Activated);
                item.AddComponent(CId.Triggered);
                item.RemoveComponent(CId.Damage);

                if(item.HasComponent(CId.Companion_Skill_Add)){
                    passiveSkillDataPerRound_Game.UpdateCompanionFlag();
                }
            }
            else {
                // The radius is captured before Exploding is removed, so a re-armed bomb keeps the
                // same blast size.
                int radius = item.GetComponent<Exploding>(CId.Exploding).radius;
                item.RemoveComponent(CId.Exploding);
                // Default outcome: the spent bomb is marked for destruction. The branches below
                // undo this for re-usable kinds.
                item.EnsureComponent<Damage>(CId.Damage).destroy = true;

                // A stone bomb is re-armed for one more use with the settings-driven layer flag.
                // Damage and Activated are removed so it waits to be activated again, and its item
                // type is counted toward objectives.
                if (itemHelper.IsStoneBomb(item)) {
                    Exploding exp = item.AddComponent<Exploding>(CId.Exploding);
                    exp.radius = radius;
                    exp.amount = 1;
                    exp.destroyAllLayers = settings.bombDestroysAllLayers;
                    item.RemoveComponent(CId.Damage);
                    item.RemoveComponent(CId.Activated);

                    ItemType type = item.GetComponent<ItemType>(CId.ItemType);
                    objectives.AddType(type.id, 1);
                }
                else if (itemHelper.IsCountDownStoneBomb(item)) {
                    // Countdown stone bomb: the round count drops and its new value is announced.
                    // Starting at 2, it becomes 1 and the bomb is re-armed. Starting at 1, it
                    // becomes 0, and the bomb keeps Damage with destroy set, gets zero hitpoints
                    // and becomes Dissolvable.
                    RoundCount rc = item.GetComponent<RoundCount>(CId.CountDownRoundEndBomb);
                    rc.roundCount--;
                    //turn into a normal bomb
                    AddCountDownEvent(item, rc.roundCount);
                    if (rc.roundCount > 0) {
                        Exploding exp = item.AddComponent<Exploding>(CId.Exploding);
                        exp.radius = radius;
                        exp.amount = 1;
                        exp.destroyAllLayers = false;
                        item.RemoveComponent(CId.Damage);
                        item.RemoveComponent(CId.Activated);
                    }
                    else {
                        item.EnsureComponent<Hitpoints>(CId.Hitpoints).amount = 0;
                        item.AddComponent(CId.Dissolvable);
                    }
                }
                else if (itemHelper.IsCountDownBomb(item)) {
                    // Same countdown as above. The final round only adds Dissolvable and leaves
                    // hitpoints untouched.
                    RoundCount rc = item.GetComponent<RoundCount>(CId.CountDownBomb);
                    rc.roundCount--;
                    AddCountDownEvent(item, rc.roundCount);
                    if (rc.roundCount > 0) {
                        //turn into a normal bomb
                        Exploding exp = item.AddComponent<Exploding>(CId.Exploding);
                        exp.radius = radius;
                        exp.amount = 1;
                        exp.destroyAllLayers = false;
                        item.RemoveComponent(CId.Damage);
                        item.RemoveComponent(CId.Activated);
                    }
                    else {
                        item.AddComponent(CId.Dissolvable);
                    }
                }

                // In the final-use path the companion component is removed after the flag update,
                // so it is counted once per bomb, not on every re-arm.
                if(item.HasComponent(CId.Companion_Skill_Add)){
                    passiveSkillDataPerRound_Game.UpdateCompanionFlag();
                    item.RemoveComponent(CId.Companion_Skill_Add);
                }
            }
            PlaySound playSound = item.AddComponent<PlaySound>(CId.PlaySound);
            // exploding still refers to the component read at the start, so the sound uses the
            // original radius: above 1 gives BombRing, 1 or less gives Explosion.
            playSound.audioId = exploding.radius > 1 ? AudioId.BombRing : AudioId.Explosion;
            playSound.delay = baseDelay;
        }

        /// <summary>
        /// Walks a cell's pieces from the last entry to the first, adding each one before testing
        /// it, so a stopper is normally hit itself while the pieces past it are not. The exception
        /// is DestroyStopping in destroy mode, which clears the list so nothing in the cell is hit.
        /// An empty cell yields an empty list.
        /// </summary>
        private IList<Entitas.Entity>  CollectHittableItems (int index, bool destroy) {
            List<Entitas.Entity> items = new List<Entitas.Entity>();
            IList<Entitas.Entity> itemsInSlot = board.GetItemsAt(index);

            for (int i = itemsInSlot.Count - 1; i >= 0; i--) {
                Entitas.Entity itemInSlot = itemsInSlot[i];

                items.Add(itemInSlot);

                if (destroy) {
                    if (itemInSlot.HasComponent(CId.DestroyStopping)) {
                        items.Clear();
                        break;
                    }
                    else if (itemInSlot.HasComponent(CId.DestroyStoppingLowerLayer)) {
                        break;
                    }
                }
                else {
                    if (itemInSlot.HasComponent(CId.HitStopping)) {
                        break;
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// SpawnItem pieces are never passed destroy = true, even when the blast destroys all
        /// layers.
        /// </summary>
        public void HitCollateralAllLayers(int index, bool destroy) {
            IList<Entitas.Entity> hittableItems = CollectHittableItems(index, destroy);
            for (int j = 0; j < hittableItems.Count; j++)
            {
                Entitas.Entity itemInSlot = hittableItems[j];
                if (itemInSlot.HasComponent(CId.SpawnItem)) {
                    HitCollateral(itemInSlot, false);
                } else {
                    HitCollateral(itemInSlot, destroy);
                }
            }
        }

        protected void HitCollateral(Entitas.Entity item, bool destroy) {
            // CollateralDelay pieces take no damage here. They get a Triggered event carrying
            // their own base delay and are marked Triggered instead.
            if (item.HasComponent(CId.CollateralDelay)) {
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.Triggered };
                e.AddBaseDelay(item);
                itemEvents.events.Add(e);
                item.EnsureComponent(CId.Triggered);
                item.PreventComponent(CId.AutoMerging);
            }
            else {
                Hit(item, destroy);
            }
        }
        
        public void HitAllLayers(int index, bool destroy) {
            IList<Entitas.Entity> hittableItems = CollectHittableItems(index, destroy);
            for (int j = 0; j < hittableItems.Count; j++)
            {
                Entitas.Entity itemInSlot = hittableItems[j];

                Hit(itemInSlot, destroy);
            }
        }

        protected void Hit(Entitas.Entity item, bool destroy) {
            HitItem(item, destroy);
        }

        /// <summary>
        /// The first block is either/or: a piece that activates once on hit is activated without
        /// taking damage. Removing ToActivateOnceOnHit keeps it from activating again.
        /// </summary>
        public void HitItem(Entitas.Entity item, bool destroy) {
            if (item.HasComponent(CId.ActivateOnceOnHit) && item.HasComponent(CId.ToActivateOnceOnHit)
                && !item.HasComponent(CId.Activated)) {
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.Activated };
                itemEvents.events.Add(e);
                item.RemoveComponent(CId.ToActivateOnceOnHit);
                Activated activated = item.EnsureComponent<Activated>(CId.Activated);
                if (item.HasComponent(CId.CountDownRainbow)) {
                    activated.color = item.GetComponent<CountDownRainbow>(CId.CountDownRainbow).color;
                }
            }
            else if (item.HasComponent(CId.Hitpoints)) {
                // The destroy flag is ORed, so an earlier destroying hit in the same pass is never
                // downgraded by a plain hit.
                item.EnsureComponent<Damage>(CId.Damage).destroy = item.EnsureComponent<Damage>(CId.Damage).destroy || destroy;
            }

            // Runs for any piece, independent of the activation or damage outcome above.
            if (item.HasComponent(CId.TriggerWhenHit)) {
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.Triggered };
                e.AddBaseDelay(item);
                itemEvents.events.Add(e);
                item.EnsureComponent(CId.Triggered);
            }

            if(item.HasComponent(CId.ItemType) && item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.IceCream){
                // Only the value shown in the event is computed here, and hitpoints are not
                // changed: 3 hitpoints send 2.
                int iceCreamLeft = item.GetComponent<Hitpoints>(CId.Hitpoints).amount - 1;
                Dictionary<string,object> iceCreamOptions = new Dictionary<string,object>();
                iceCreamOptions.Add("icecream", iceCreamLeft);
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.IceCream, options = iceCreamOptions };
                itemEvents.events.Add(e);
            }

            if(item.HasComponent(CId.ElementBottle)){
                ElementBottleComponent elementBottle = item.GetComponent<ElementBottleComponent>(CId.ElementBottle);
                // Hits count only while the bottle is inactive. With originHits 3, hits one to
                // three each send an event, and the third also activates it. If currentHits
                // already exceeds originHits, for example when originHits is 0, it activates
                // without an event.
                if(!elementBottle.active){
                    elementBottle.currentHits++;
                    activateElementBottleHit.Dispatch();
                    if(elementBottle.currentHits <= elementBottle.originHits){
                        Dictionary<string,object> elementBottleOptions = new Dictionary<string,object>();
                        elementBottleOptions.Add("element_bottle", elementBottle);
                        ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                        ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.ElementBottleHit, options = elementBottleOptions };
                        itemEvents.events.Add(e);
                        if(elementBottle.currentHits == elementBottle.originHits){
                            elementBottle.active = true;
                        }
                    } else {
                        elementBottle.active = true;
                    }
                }
            }

            if(item.HasComponent(CId.CountDownAddMoves)){
                CountDownAddMoves countDownAddMoves = item.GetComponent<CountDownAddMoves>(CId.CountDownAddMoves);
                // Any hit, of any kind, sets this flag.
                countDownAddMoves.active = true;
            }
            
            if(item.HasComponent(CId.TwiceHitBox)){
                TwiceHitBox twiceHitBox = item.GetComponent<TwiceHitBox>(CId.TwiceHitBox);
                // Counts down while inactive and announces each new count. Starting from 2, the
                // first hit shows 1 and the second shows 0 and activates the box.
                if(!twiceHitBox.active){
                    twiceHitBox.count -= 1;
                    ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                    ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.CountDown };
                    itemEvents.events.Add(e);
                    e.options["count_down"] = twiceHitBox.count;
                    if(twiceHitBox.count <= 0){
                        twiceHitBox.active = true;
                    } 
                }
            }
        }

        /// <summary>
        /// Appends a CountDown event with the given count, which is 0 on a countdown bomb's final
        /// round.
        /// </summary>
        protected void AddCountDownEvent(Entitas.Entity item, int roundCount) {
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event e = new ItemEvents.Event { id = ItemEventId.CountDown };
            itemEvents.events.Add(e);
            e.options["count_down"] = roundCount;
        }
    }
}
