/*
 * Shows the popup for a newly unlocked character. On refresh it plays the unlock sound, finds the
 * character opened at the player's highest level, and gives the view a prefab name built from that
 * character's type. It also sends a funnel event. On cancel it announces the new character,
 * records its rounded-down group ID in the shared avatar UI state, closes the popup and then fires
 * unlockEntrySignal through Loom.
 */
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor
{
    /// <summary>
    /// 解锁新角色的界面
    /// </summary>
    public class AvatarUnlockMediator : ManagedMediator<IAvatarUnlockView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public GetNewAvatarSignal getNewAvatarSignal { get; set; }

        [Inject]
        public UnlockEntrySignal unlockEntrySignal { get; set; }

        [Inject]
        public ICharacterInfoList avatarDic { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.AvatarUnlock, true);
            int newAvatarID = avatarDic.GetCurrentOpenAvatarIDByLevel(user.maxLevelIndex);
            int type = user.avatarData.GetAvatarType(newAvatarID);
            // A type of 2 gives the name "2_unlock". A type of 0 or below leaves the name empty,
            // and the view then loads no animation.
            if (type > 0)
            {
                view.avatarName = type + "_unlock";
            }
            else
            {
                view.avatarName = "";
            }

            bool isJp = Alsanor.Tracking.Parameters.Language.SystemLanguageISOCode().Equals("jp");
            view.SetLabel(isJp);
            view.Refresh();

            // Event IDs are spaced per level: a maxLevelIndex of 12 gives 12 * 100 + 71 = 1271.
            int extraFunnelEventID = user.maxLevelIndex * 100 + 71;
            trackFunnel.Dispatch(extraFunnelEventID, "avatar unlck id " + newAvatarID);
        }

        private void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            int newAvatarID = avatarDic.GetCurrentOpenAvatarIDByLevel(user.maxLevelIndex);
            getNewAvatarSignal.Dispatch(newAvatarID);
            // Integer division followed by multiplication rounds the ID down to a multiple of
            // CHARACTER_NUM_LIMIT. With a limit L, an ID of 3L + 5 becomes 3L.
            int avatarID = newAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT;
            avatarID = avatarID * CharacterConstants.CHARACTER_NUM_LIMIT;
            if (avatarID > 0)
            {
                // Each group ID stays in the list at most once, even across repeated unlocks of
                // the same group.
                if (!uiState.avatarState.getNewAvatarID.Contains(avatarID))
                {
                    uiState.avatarState.getNewAvatarID.Add(avatarID);
                }
            }
            managedViewEvent.Dispatch("!Cancel");

            void OnComplete()
            {
                unlockEntrySignal.Dispatch();
            }

            Loom.QueueOnMainThread(OnComplete, 0.5f);
        }
    }
}
