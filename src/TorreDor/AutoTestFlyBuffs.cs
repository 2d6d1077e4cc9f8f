/*
 * A StrangeIoC command that gets the companion, game phases, per-round passive skill data, board
 * and three companion-related signals through injection. Execute has no statements, so running the
 * command changes no state and dispatches nothing.
 */
using Pitaya;
using strange.extensions.command.impl;
using UnityEngine;


namespace TorreDor
{
    public class AutoTestFlyBuffs : Command
    {
        [Inject]
        public ICompanion companion { get; set; }
        [Inject]
        public IGamePhases phases { get; set; }
        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPerRound_Game{ get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public ActivateCompanionSignal activateCompanion { get; set; }
        [Inject]
        public ResetHintSignal resetHint { get; set; }
        [Inject]
        public MarkCompanionTargetsSignal markCompanionTargets { get; set; }

        /// <summary>
        /// The injected signals and models are available here, but this body uses none of them.
        /// </summary>
        public override void Execute()
        {
           
        }
    }
}
