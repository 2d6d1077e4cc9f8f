/*
 * Builds the table that pairs each BoostType with how many selections it takes and the three
 * signals that activate it, feed it input and accept it, then zeroes the user's free boost
 * amounts. It runs as a StrangeIoC command, so the injector fills every [Inject] property before
 * Execute is called. Execute first creates and prepares the boost's item entity, then stores a new
 * 40-entry BoostType-to-BoostInfo map on the shared boost object, and finally sets freeAmount to 0
 * on every entry of the user's boost table. TileClear, ItemSwap and Hailstorm use their own
 * signals, None gets three fresh ones, and the other 36 types share one companion-type trio.
 */
namespace TorreDor
{
    using System.Collections.Generic;
    using strange.extensions.command.impl;
    using strange.extensions.signal.impl;

    /// <summary>
    /// Keeps no state beyond its injected properties; everything Execute produces is written into
    /// the injected boost and user objects, so a second run replaces the item entity and the whole
    /// info map instead of adding to them.
    /// </summary>
    public class InitBoostInfo : Command
    {
        /// <summary>
        /// Shared boost holder whose item and info members Execute overwrites; code that reads
        /// boost.info finds the map built here only after this command has run.
        /// </summary>
        [Inject]
        public IBoost boost { get; set; }

        /// <summary>
        /// Entity source; Execute asks it for exactly one new entity per run and stores that entity
        /// on boost.item before anything else happens.
        /// </summary>
        [Inject]
        public IEntityCache cache { get; set; }

        /// <summary>
        /// Stored as handleActivation for the TileClear entry only, which asks for 1 selection.
        /// </summary>
        [Inject]
        public ActivateTileClearBoostSignal activateTileClearBoost { get; set; }

        /// <summary>
        /// Input signal for the TileClear entry; it fills the same handleInput slot that holds a
        /// Signal&lt;int&gt; in the None entry.
        /// </summary>
        [Inject]
        public HandleTileClearBoostSignal handleTileClearBoost { get; set; }

        /// <summary>
        /// Accept signal for the TileClear entry; no other BoostType in the map points at it.
        /// </summary>
        [Inject]
        public AcceptTileClearBoostSignal acceptTileClearBoost { get; set; }

        /// <summary>
        /// Activation signal for ItemSwap, the single entry in the map whose requiredSelections is
        /// 2.
        /// </summary>
        [Inject]
        public ActivateItemSwapBoostSignal activateItemSwapBoost { get; set; }

        /// <summary>
        /// Input signal for ItemSwap; with requiredSelections at 2, this entry is the only one
        /// whose stored count is above 1.
        /// </summary>
        [Inject]
        public HandleItemSwapBoostSignal handleItemSwapBoost { get; set; }

        /// <summary>
        /// Accept signal for ItemSwap, referenced by no other entry.
        /// </summary>
        [Inject]
        public AcceptItemSwapBoostSignal acceptItemSwapBoost { get; set; }

        /// <summary>
        /// Input signal for Hailstorm; Hailstorm keeps its own input and accept signals but borrows
        /// the shared no-input activation signal.
        /// </summary>
        [Inject]
        public HandleHailstormBoostSignal handleHailstormBoost { get; set; }

        /// <summary>
        /// Accept signal for Hailstorm, referenced by no other entry.
        /// </summary>
        [Inject]
        public AcceptHailstormBoostSignal acceptHailstormBoost { get; set; }

        /// <summary>
        /// Used as handleActivation by Hailstorm alone, whose entry asks for 0 selections; the
        /// other zero-selection types activate through the companion-type signal instead.
        /// </summary>
        [Inject]
        public ActivateBoostWithoutInputSignal activateBoostWithoutInput { get; set; }

        /// <summary>
        /// Prepares the freshly created boost entity; Execute calls it once, right after the entity
        /// exists.
        /// </summary>
        [Inject]
        public IItemFactory itemFactory { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

        /// <summary>
        /// Activation signal shared by 36 entries, everything except None, TileClear, ItemSwap and
        /// Hailstorm; because they hold this same instance, a listener added through any of those
        /// entries fires for all of them.
        /// </summary>
        [Inject]
        public ActivateBoostCompanionTypeSignal activateCompanionTypeBoost { get; set; }

        /// <summary>
        /// Input signal shared by the same 36 companion-type entries; their BoostInfo records
        /// differ only in requiredSelections, which is 0 for some and 1 for others.
        /// </summary>
        [Inject]
        public HandleCompanionTypeBoostSignal handleCompanionTypeBoost { get; set; }

        /// <summary>
        /// Accept signal shared by the same 36 entries, so accepting any companion-type boost
        /// dispatches this one instance.
        /// </summary>
        [Inject]
        public AcceptCompanionTypeBoostSignal acceptCompanionTypeBoost { get; set; }

        /// <summary>
        /// User whose boosts table has every freeAmount set to 0 at the end of Execute.
        /// </summary>
        [Inject]
        public IUser user { get; set; }

        /// <summary>
        /// Order matters at the start: the entity must exist before the factory prepares it. The
        /// map build and the freeAmount reset do not depend on each other, but an exception while
        /// building the map stops the reset from running.
        /// </summary>
        public override void Execute()
        {
            // Creates a new entity on each run and overwrites boost.item, so anything holding the
            // earlier boost.item keeps the old entity, not this one.
            boost.item = this.cache.CreateEntity();
            // Must follow the previous line because it works on boost.item; swapping them would
            // hand the factory the entity left by an earlier run, or none at all.
            this.itemFactory.InitBoostItem(boost.item);
            // The None entry gets brand-new signals held only by its BoostInfo, so dispatching
            // them reaches only listeners that are added later through boost.info[BoostType.None].
            Signal sigActivate = new Signal();
            // Input signals carry one int per dispatch; None's copy is a Signal<int>, and the
            // handleInput slot of every other entry takes the injected input signals in its place.
            Signal<int> sigInput = new Signal<int>();
            // Local accept signal for None; like the other two locals, it is reachable afterwards
            // only through the map entry.
            Signal sigAccept = new Signal();

            // The collection initializer calls Add once per entry, and boost.info is assigned only
            // after all 40 are in. A repeated key would throw ArgumentException, leaving
            // boost.info untouched and skipping the reset below. A BoostType missing from this
            // list has no entry, so the indexer throws KeyNotFoundException for it while
            // TryGetValue returns false. Selection counts: 12 entries take 0 (None, Hailstorm and
            // ten companion-type ones), 27 take 1, and only ItemSwap takes 2.
            boost.info = new Dictionary<BoostType, BoostInfo>()
            {
                {
                    BoostType.None,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = sigActivate,
                        acceptAction = sigAccept,
                        handleInput = sigInput
                    }
                },
                {
                    BoostType.TileClear,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateTileClearBoost,
                        handleInput = this.handleTileClearBoost,
                        acceptAction = this.acceptTileClearBoost
                    }
                },
                {
                    BoostType.ItemSwap,
                    new BoostInfo
                    {
                        requiredSelections = 2,
                        handleActivation = this.activateItemSwapBoost,
                        handleInput = this.handleItemSwapBoost,
                        acceptAction = this.acceptItemSwapBoost
                    }
                },
                {
                    BoostType.Hailstorm,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateBoostWithoutInput,
                        handleInput = this.handleHailstormBoost,
                        acceptAction = this.acceptHailstormBoost
                    }
                },
                {
                    BoostType.S_ActivateBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },

                {
                    BoostType.S_ReplaceBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceBomb_R3_S3,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActovateDoubleBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceDoubleBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateLine,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceLine,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceLine_S3,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateCrossLine,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceCrossLine,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceTriLine,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceRainBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceRainBomb_R,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceCliber,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateForceBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateForceRowBullet,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateRocket,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ActivateCannon_R,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.S_ReplaceLine_RS,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.DissolveDirt,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.DissolveViral,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.ColorChanger,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.ColorCollect,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {
                    BoostType.InstaBomb,
                    new BoostInfo
                    {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },

                {                    
                    BoostType.BombClassic,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.Magneto,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.ColumnBurster,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.ColorLimiter,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.StarDroid,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.RowBurster,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.Snake,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.ActivateCannon,                    
                            new BoostInfo
       {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {
                    BoostType.DissolveCage,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                },
                {                    
                    BoostType.ActivateBomb,                    
                            new BoostInfo
       {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {                    
                    BoostType.ChangeAllColor,                    
                            new BoostInfo
       {
                        requiredSelections = 1,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    
                }                    
                },
                {
                    BoostType.CompanionCharge,
                    new BoostInfo
                    {
                        requiredSelections = 0,
                        handleActivation = this.activateCompanionTypeBoost,
                        handleInput = this.handleCompanionTypeBoost,
                        acceptAction = this.acceptCompanionTypeBoost
                    }
                }
            };

            // Setting a property on each foreach value compiles only if the values are reference
            // types, so the changes persist in the user's table. An empty table makes this loop do
            // nothing, and a null table throws after boost.info has already been replaced.
            foreach (var dic in this.user.boosts.Values)
            {
                // Overwrites whatever count was there, so 3 becomes 0, for every entry regardless
                // of BoostType; the loop changes no other member and adds or removes no entries.
                dic.freeAmount = 0;
            }
        }
    }
}
