/*
 * Applies the boosts that act on a selected cell by routing the injected boost's type to a
 * dedicated signal. Every handler except CompanionCharge receives the first selection index as its
 * target. The returned flag tells AcceptBoost whether to charge a use; it starts true, and
 * InstaBomb's handler is the only one handed its holder. Afterwards the command enters HandleItems
 * directly instead of the base class's boost animation phase.
 */
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
    public class AcceptCompanionTypeBoost : AcceptBoost
    {
        private List<int> _hitableIndices = new List<int>();
        private List<int> _lowPriorityHitableIndices = new List<int>();

        private const int HIT_COUNT = 3;

        [Inject] public IObjectives objectives { get; set; }
        [Inject] public ILevel level { get; set; }
        [Inject] public IBoard board { get; set; }
        [Inject] public HitAllLayersSignal hitAllLayers { get; set; }
        [Inject] public IItemHelper itemHelper { get; set; }
        [Inject] public ShowCompanionCharacterSignal showCompanionAtPositionSignal { get; set; }
        [Inject] public SetCompanionCharacterStateSignal setCompanionCharacterStateSignal { get; set; }
        [Inject] public HitBossSignal hitBoss { get; set; }
        [Inject] public BoostActivateBombSignal boostAcitvateBomb { get; set; }
        [Inject] public BoostDissolveDirtSignal boostDissolveDirt { get; set; }
        [Inject] public BoostDissolveViralSignal boostDissolveViral { get; set; }
        [Inject] public BoostActivateCannonSignal boostActivateCannon { get; set; }
        [Inject] public BoostDissolveCageSignal boostDissolveCage { get; set; }
        [Inject] public BoostActivateAllBombSignal boostActivteAllBomb { get; set; }
        [Inject] public BoostChangeAllColorSignal boostChangeAllColor { get; set; }
        [Inject] public BoostChangeColorSignal boostChangeColor { get; set; }
        [Inject] public BoostInstaBombSignal boostInstaBomb { get; set; }
        [Inject] public BoostReplaceBombSignal boostReplaceBobm { get; set; }
        [Inject] public BoostReplaceBombRSSignal boostReplaceBombRS { get; set; }
        [Inject] public BoostActivateDoubleBombSignal boostActivateDoubleBomb { get; set; }
        [Inject] public BoostReplaceDoubleBombSignal boostReplaceDoubleBomb { get; set; }
        [Inject] public BoostActivateCrossLineSignal boostActivateCrossLine { get; set; }
        [Inject] public BoostReplaceCrossLineSignal boostReplaceCrossLine { get; set; }
        [Inject] public BoostActivateLineSignal boostActivateLine { get; set; }
        [Inject] public BoostReplaceLineSignal boostReplaceLine { get; set; }
        [Inject] public BoostReplaceLineSSignal boostReplaceLineS3 { get; set; }
        [Inject] public BoostReplaceLineRSSignal boostReplaceLineRS { get; set; }
        [Inject] public BoostReplaceTriLineSignal boostReplaceTriLine { get; set; }
        [Inject] public BoostReplaceRainBombSignal boostReplaceRainBomb { get; set; }
        [Inject] public BoostReplaceRainBombRSignal boostReplaceRainBombR { get; set; }
        [Inject] public BoostReplaceClimberSignal boostReplaceClibmer { get; set; }
        [Inject] public BoostActivateCannonRSignal boostActivateCannon_R { get; set; }
        [Inject] public BoostActivateForceBombSignal boostActivateForceBomb { get; set; }
        [Inject] public BoostActivateForceRowBulletSignal boostActivateForceRowBullet { get; set; }
        [Inject] public BoostActivateBombClassicSignal boostBombClassic { get; set; }
        [Inject] public BoostActivateStarDroidSignal boostActivateStarDroid { get; set; }
        [Inject] public BoostActivateColorCollectSignal boostActivateColorClollect { get; set; }
        [Inject] public BoostActivateMagnetoSignal boostActivateMagneto { get; set; }
        [Inject] public BoostActivateColumnBursterSignal boostActivateColumBuster { get; set; }
        [Inject] public BoostActivateRowBursterSignal boostActivateRowBurster { get; set; }
        [Inject] public BoostActivateColorLimiterSignal boostActivateColorLimiter { get; set; }
        [Inject] public BoostActivateMatchoSignal boostActivateMatcho { get; set; }
        [Inject] public BoostActivateSnakeSignal boostActivateSnake { get; set; }
        [Inject] public BoostCompanionChargeSignal boostActivateCompanionCharge { get; set; }

        /// <summary>
        /// Resolved from the injected boost at run time; AcceptBoost uses it in its error logs and
        /// round statistics.
        /// </summary>
        protected override BoostType boostType { get{ return boost.type; } }

        /// <summary>
        /// Because the type is read from the boost rather than fixed, one command class serves
        /// every case in the switch; a type with no case dispatches nothing and still returns true,
        /// so the use is charged.
        /// </summary>
        protected override bool ProcessBoost()
        {
            BoostType boostType = this.boost.type;
            // Only selection slot 0 is read, so each handler gets a single cell, unlike the item
            // swap command which reads two slots.
            int targetIndex = this.boost.GetSelectionAt(0);
            
            // Holder for the charge decision, true unless a handler changes it, and returned as
            // the result of ProcessBoost.
            var shuffleBoardVO = new ReturnValue<bool>();
            shuffleBoardVO.value = true;
            switch (boostType)
            {
                case BoostType.ColorChanger:
                    this.boostChangeColor.Dispatch(targetIndex);
                    break;

                // The only dispatch that passes the holder, so InstaBomb is the one case whose
                // result can differ from true.
                case BoostType.InstaBomb:
                    this.boostInstaBomb.Dispatch(targetIndex, shuffleBoardVO);
                    break;

                // Each S_ prefixed case maps one-to-one onto its own injected signal and forwards
                // the same target index; adding a type means adding both a case and an injected
                // signal.
                case BoostType.S_ActivateBomb:
                    this.boostAcitvateBomb.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceBomb:
                    this.boostReplaceBobm.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceBomb_R3_S3:
                    this.boostReplaceBombRS.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActovateDoubleBomb:
                    this.boostActivateDoubleBomb.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceDoubleBomb:
                    this.boostReplaceDoubleBomb.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActivateCrossLine:
                    this.boostActivateCrossLine.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceCrossLine:
                    this.boostReplaceCrossLine.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActivateLine:
                    this.boostActivateLine.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceLine:
                    this.boostReplaceLine.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceLine_S3:
                    this.boostReplaceLineS3.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceLine_RS:
                    this.boostReplaceLineRS.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceTriLine:
                    this.boostReplaceTriLine.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceRainBomb:
                    this.boostReplaceRainBomb.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceRainBomb_R:
                    this.boostReplaceRainBombR.Dispatch(targetIndex);
                    break;

                case BoostType.S_ReplaceCliber:
                    this.boostReplaceClibmer.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActivateCannon_R:
                    this.boostActivateCannon_R.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActivateForceBomb:
                    this.boostActivateForceBomb.Dispatch(targetIndex);
                    break;

                case BoostType.S_ActivateForceRowBullet:
                    this.boostActivateForceRowBullet.Dispatch(targetIndex);
                    break;

                // These standalone boost types follow the same pattern, one signal per type given
                // the selected index.
                case BoostType.BombClassic:
                    this.boostBombClassic.Dispatch(targetIndex);
                    break;

                case BoostType.StarDroid:
                    this.boostActivateStarDroid.Dispatch(targetIndex);
                    break;

                case BoostType.ColorCollect:
                    this.boostActivateColorClollect.Dispatch(targetIndex);
                    break;

                case BoostType.Magneto:
                    this.boostActivateMagneto.Dispatch(targetIndex);
                    break;

                case BoostType.ColumnBurster:
                    this.boostActivateColumBuster.Dispatch(targetIndex);
                    break;

                case BoostType.RowBurster:
                    this.boostActivateRowBurster.Dispatch(targetIndex);
                    break;

                case BoostType.ColorLimiter:
                    this.boostActivateColorLimiter.Dispatch(targetIndex);
                    break;

                case BoostType.Matcho:
                    this.boostActivateMatcho.Dispatch(targetIndex);
                    break;

                case BoostType.Snake:
                    this.boostActivateSnake.Dispatch(targetIndex);
                    break;

                // The dissolve, cannon and cage cases likewise forward the target index to their
                // own signals.
                case BoostType.DissolveDirt:
                    this.boostDissolveDirt.Dispatch(targetIndex);
                    break;

                case BoostType.DissolveViral:
                    this.boostDissolveViral.Dispatch(targetIndex);
                    break;

                case BoostType.ActivateCannon:
                    this.boostActivateCannon.Dispatch(targetIndex);
                    break;

                case BoostType.DissolveCage:
                    this.boostDissolveCage.Dispatch(targetIndex);
                    break;

                // ActivateBomb is routed to the signal held in boostActivteAllBomb, while
                // S_ActivateBomb uses boostAcitvateBomb; keep the two apart when editing.
                case BoostType.ActivateBomb:
                    this.boostActivteAllBomb.Dispatch(targetIndex);
                    break;

                // ChangeAllColor sets the result to true explicitly, so this type is charged.
                case BoostType.ChangeAllColor:
                    this.boostChangeAllColor.Dispatch(targetIndex);
                    shuffleBoardVO.value = true;
                    break;

                // CompanionCharge takes no target, so the selection index read above is not used
                // for it.
                case BoostType.CompanionCharge:
                    this.boostActivateCompanionCharge.Dispatch();
                    break;
            }
            // True for every type except when the InstaBomb handler changed the holder.
            return shuffleBoardVO.value;
        }

        /// <summary>
        /// Goes straight to HandleItems, skipping the RenderBoostAnimation phase the base class
        /// would enter, so item handling follows the dispatched effects at once.
        /// </summary>
        protected override void GotoNextPhase()
        {
            gamePhases.Enter(PhaseType.HandleItems);
        }
    }
}
