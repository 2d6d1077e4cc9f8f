/*
 * A StrangeIoC command that gets the companion, game phases, per-round passive skill data, board
 * and three companion-related signals through injection. Its Execute body is empty, so running it
 * reads none of them and dispatches no signal.
 */
using Pitaya;
using strange.extensions.command.impl;
using UnityEngine;


namespace TorreDor
{
    public class AutoTestActivateSkill : Command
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
        /// Runs when the command's bound signal fires. No injected member is touched here.
        /// </summary>
        public override void Execute()
        {
        }
    }
}
