/*
 * Resolves the combos found after a move. Each combo advances the round's cascade counter, gets a
 * center cell, hits its cells and their neighbors, is scored and may become a super gem. After all
 * combos, the round stats choose a match or cascade sound, a delayed applause is queued when there
 * were cascades, and the item handling phase is entered. The command is retained while the
 * applause is pending, so it stays alive until the queued callback runs.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor
{
    public class ProcessCombos : Command
    {
        // injects -------

        [Inject]
        public IList<Combo> combos { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ScoreComboSignal scoreCombo { get; set; }

        [Inject]
        public HitAllLayersSignal hitAllLayers { get; set; }

        [Inject]
        public HitNeighborsSignal hitNeighbors { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public ICurrentMove move { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IEntityCache itemCache { get; set; }

        [Inject]
        public EnterHandleItemsSignal enterHandleItems { get; set; }

        // methods -------

        public override void Execute()
        {
            foreach (var combo in combos)
            {
                ProcessCombo(combo);
            }
            if (combos.Count > 0)
            {
                // The sound is chosen by amountCascades: 0 plays the plain match, 1 to 3 play the
                // matching cascade sound, and 4 or more play Cascade4.
                switch (roundStats.amountCascades)
                {
                    case 0:
                        audioService.Play(AudioId.Match, true);
                        break;
                    case 1:
                        audioService.Play(AudioId.Cascade1, true);
                        break;
                    case 2:
                        audioService.Play(AudioId.Cascade2, true);
                        break;
                    case 3:
                        audioService.Play(AudioId.Cascade3, true);
                        break;
                    default:
                        audioService.Play(AudioId.Cascade4, true);
                        break;
                }

            }
            if (roundStats.amountCascades > 0)
            {
                // Applause tiers pair up cascade counts: 1-2 give tier 1, 3-4 tier 2, 5-6 tier 3,
                // and 7 and up tier 4.
                switch ((roundStats.amountCascades - 1) / 2)
                {
                    case 0:
                        // Retain keeps this command alive until the lambda calls Release after the
                        // 0.3 delay, so every branch must pair the two calls.
                        Retain();
                        Loom.QueueOnMainThread(()=>
                        {
                            audioService.Play(AudioId.ComboApplause1, true);
                            Release();
                        }, 0.3f);
                        break;
                    case 1:
                        Retain();
                        Loom.QueueOnMainThread(()=>
                        {
                            audioService.Play(AudioId.ComboApplause2, true);
                            Release();
                        }, 0.3f);
                        break;
                    case 2:
                        Retain();
                        Loom.QueueOnMainThread(()=>
                        {
                            audioService.Play(AudioId.ComboApplause3, true);
                            Release();
                        }, 0.3f);
                        break;
                    default:
                        Retain();
                        Loom.QueueOnMainThread(()=>
                        {
                            audioService.Play(AudioId.ComboApplause4, true);
                            Release();
                        }, 0.3f);
                        break;
                }
            }
            // This dispatch happens right away, not after the applause delay, so item handling
            // does not wait for the sound.
            enterHandleItems.Dispatch();
        }

        private void ProcessCombo(Combo combo)
        {
            // This increments round.cascades, whereas the sounds in Execute read
            // roundStats.amountCascades.
            round.cascades++;

            // The center must be set first, because AddSuperGem uses it as the super gem's cell
            // and as the merge target.
            SetComboCenter(combo);
            HitItemsInCombo(combo);
            hitNeighbors.Dispatch(combo.items, false);
            scoreCombo.Dispatch(combo);
            AddSuperGem(combo);
        }

        private void AddSuperGem(Combo combo)
        {
            int amount = combo.items.Count;

            // A single flagged item anywhere in the combo cancels the super gem for the whole
            // combo.
            if (IsPreventSuperGemCreation(combo))
            {
                return;
            }

            // The center must be a valid board index. If SetComboCenter found no unblocked cell,
            // the center keeps its earlier value, and a negative one fails here.
            if (amount >= round.specialMinLength &&
                combo.center >= 0 && combo.center < board.count &&
                !board.GetItemAt(LayerId.Items, combo.center).HasComponent(CId.PreventSuperGemCreation))
            {
                CreatingSuperGem e = itemCache.CreateEntity().AddComponent<CreatingSuperGem>(CId.CreatingSuperGem);
                e.count = amount;
                e.index = combo.center;

                // Every item in the combo, the center included, gets a Merge event aimed at the
                // center's screen position.
                foreach (int index in combo.items)
                {
                    ItemEvents itemEvents = board.GetItemAt(LayerId.Items, index).EnsureComponent<ItemEvents>(CId.ItemEvents);

                    ItemEvents.Event evt = new ItemEvents.Event { id = ItemEventId.Merge };
                    evt.options["targetPosition"] = board.GetScreenPos(combo.center);
                    itemEvents.events.Add(evt);
                }
            }
        }

        private void HitItemsInCombo(Combo combo)
        {
            foreach (int index in combo.items)
            {
                hitAllLayers.Dispatch(index, false);
            }
        }

        /// <summary>
        /// Picks the cell where a super gem would appear. Cells with a swap-blocking entity on any
        /// layer are skipped, and an unblocked cell that was the move's origin or target wins; if
        /// both appear, the later one in combo order wins. Otherwise a random unblocked cell is
        /// used, but only when no center was set before.
        /// </summary>
        private void SetComboCenter(Combo combo)
        {
            List<int> nonMoveIndizes = new List<int>();

            foreach (int index in combo.items)
            {
                if (IsBlocked(index))
                {
                    continue;
                }

                if (move.target == index || move.origin == index)
                {
                    combo.center = index;
                }
                else
                {
                    nonMoveIndizes.Add(index);
                }
            }

            if (combo.center < 0 && nonMoveIndizes.Count > 0)
            {
                combo.center = nonMoveIndizes.Random();
            }
        }

        private bool IsPreventSuperGemCreation(Combo combo)
        {
            foreach (int index in combo.items)
            {
                if (board.GetItemAt(LayerId.Items, index).HasComponent(CId.PreventSuperGemCreation))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when any entity on any layer at the index has SwapBlocking.
        /// </summary>
        private bool IsBlocked(int index)
        {
            IList<Entity> items = board.GetItemsAt(index);
            var blocked = false;

            foreach (Entity entity in items)
            {
                if (entity.HasComponent(CId.SwapBlocking))
                {
                    blocked = true;
                    break;
                }
            }

            return blocked;
        }
    }
}
