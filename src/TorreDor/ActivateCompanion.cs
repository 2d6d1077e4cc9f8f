/*
 * Base for companion activation commands. A subclass runs its skill at the injected tapped index,
 * calls ActivatedCompanion for the shared bookkeeping, then calls EnterHandleItemsPhase to move
 * the game on. The bookkeeping resets the companion, hints and targets and records the move origin
 * and usage stats. It also counts the skill toward objectives and sets a white background.
 */
using UnityEngine;
using Entitas;
using strange.extensions.command.impl;

using TorreDor;
using Alsanor.Utils.Math;

namespace TorreDor
{
    public abstract class ActivateCompanion : Command
    {
        /// <summary>
        /// Must be set before ActivatedCompanion runs, because that method passes it to
        /// objectives.AddSkill.
        /// </summary>
        public CompanionTypeId skillType;

        [Inject]
        public int activatedIndex { get; set; }
        [Inject]
        public IBoard board { get; set; }
        [Inject]
        public ICompanion companion { get; set; }
        [Inject]
        public ResetHintSignal resetHint { get; set; }
        [Inject]
        public IRound round { get; set; }
        [Inject]
        public IRoundStats roundStats { get; set; }
        [Inject]
        public IGamePhases phases { get; set; }
        [Inject]
        public IViralSpread viralSpread { get; set; }
        [Inject]
        public IClimber climber { get; set; }
        [Inject]
        public ResetCompanionTargetsSignal resetCompanionTargets { get; set; }
        [Inject]
        public IAudioService audioService { get; set; }
        [Inject]
        public ICurrentMove move { get; set; }
        [Inject]
        public ITutorial tutorial { get; set; }
        [Inject]
        public EnterHandleItemsSignal enterHandleItems { get; set; }
        [Inject]
        public IObjectives objectives { get; set; }
        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }
        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillDataPer_Game { get; set; }
        [Inject]
        public SetBackgroundColorSignal setBackgroundColor { get; set; }
        [Inject]
        public IUser user { get; set; }
        [Inject]
        public IActivityConfig activityConfig { get; set; }
        [Inject]
        public ILevelList levelList { get; set; }
        protected void ActivatedCompanion()
        {
            // The idle animation is skipped while the companion is in the "aseru" state.
            if (companion.currentState != "aseru")
                setCompanionCharacterAnimation.Dispatch("idle", true);
            
            audioService.Play(AudioId.UseCompanion, true);

            move.origin = activatedIndex;

            resetCompanionTargets.Dispatch();
            resetHint.Dispatch();
            round.createPossibleMove = true;
            round.lastActionType = LastActionType.UseCompanion;

            companion.Reset();
            // Using a companion counts as a move without viral spread, and it turns off spreading
            // and climbing; HandleClimbing returns early while shouldClimb is false.
            viralSpread.movesWithoutSpread++;
            viralSpread.isSpreading = false;
            climber.shouldClimb = false;

            UpdateRoundStats();
            objectives.AddSkill(skillType, 1);

            passiveSkillDataPer_Game.UpdateCompanionFlag();
            setBackgroundColor.Dispatch(new Vector4<float> { r = 1f, g = 1f, b = 1f, a = 1f });
        }

        private void UpdateRoundStats()
        {
            roundStats.companionUsed++;

            // Event skill uses are counted only when official ranking is open and the player is on
            // the event map.
            if (activityConfig.openOfficialRank && levelList.isInEventMap == true)
            {
                user.AddEventSkillTimes(activityConfig.currentEventMapId, 1);
            }

            // Archives the current charge count, then resets it to -1.
            roundStats.movesCompanionChargedHistory.Add(roundStats.movesCompanionCharged);
            roundStats.movesCompanionCharged = -1;
        }

		/// <summary>
		/// Virtual so a skill can enter a different phase, as the boss bomb does.
		/// </summary>
		protected virtual void EnterHandleItemsPhase()
        {
            enterHandleItems.Dispatch();
        }

        protected bool HasColor(int index)
        {
            // GetItemAt must return an entity for the index, because HasComponent is called on it
            // directly.
            return board.GetItemAt(LayerId.Items, index).HasComponent(CId.ItemColor);
        }
    }
}
