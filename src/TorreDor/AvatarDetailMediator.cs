/*
 * Lets the player step between the variants of one character type. The selected ID lives in
 * currentSelectAvatarID. The previous and next handlers find the neighbouring ID in the sorted
 * list of IDs that share its type, then refresh the avatar and the arrow buttons. The class also
 * copies a theme's name onto character info and checks whether every entry in a list of item
 * states is true.
 */
using System.Collections.Generic;

using Alsanor.Foundation.Json;
namespace TorreDor
{
    public class AvatarDetailMediator : ManagedMediator<IAvatarDetailView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ICharacterInfoList characterInfoList { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public IAvatarItemDic avatarItemDic { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public IBuffDic buffDic { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IAvatarAnimationList avatarAnimations { get; set; }

        [Inject]
        public IThemeLevelList themeList { get; set; }

        /// <summary>
        /// RefreshBtns reads this field, so it must be updated before the buttons are refreshed.
        /// </summary>
        private int currentSelectAvatarID;

        void RefreshAvatar(int avatarID, bool refreshAvatars = false)
        {
        }

        /// <summary>
        /// 设置角色的星球
        /// </summary>
        /// <param name="avatarInfo"></param>
        private void SetAvatarThemeName(ICharacterInfo avatarInfo)
        {
            IThemeLevel themeLevelInfo = themeList.getThemeByID(avatarInfo.themeID);
            // The theme's name is written into avatarInfo itself, so the caller's object changes.
            avatarInfo.themeName = themeLevelInfo.themeName;
        }

        bool IsMiniCharAvaliable(
            ICharacterInfo showAvatar,
            List<KeyValuePair<IAvatarItem, bool>> itemState
        )
        {
            // Null or empty state counts as not available.
            if (itemState == null || itemState.Count == 0)
            {
                return false;
            }

            // A single false entry fails the whole check, so only a non-empty, all-true list
            // passes.
            for (int i = 0; i < itemState.Count; i++)
            {
                if (!itemState[i].Value)
                {
                    return false;
                }
            }

            return true;
        }

        private void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch("!Cancel");
        }

        /// <summary>
        /// 上一个角色
        /// </summary>
        private void OnPre()
        {
            int themeLevel = user.avatarData.GetAvatarType(currentSelectAvatarID);
            int pre = GetNeiborAvatar(currentSelectAvatarID, -1);
            if (pre > 0)
            {
                // RefreshAvatar gets the ID as an argument, so it may run before the field is
                // assigned. RefreshBtns must come after the assignment, because it reads the
                // field.
                RefreshAvatar(pre, true);
                currentSelectAvatarID = pre;
                RefreshBtns();
            }
        }

        /// <summary>
        /// 下一个角色
        /// </summary>
        private void OnNext()
        {
            int themeLevel = user.avatarData.GetAvatarType(currentSelectAvatarID);
            int next = GetNeiborAvatar(currentSelectAvatarID, 1);
            if (next > 0)
            {
                currentSelectAvatarID = next;
                RefreshAvatar(next, true);
                RefreshBtns();
            }
        }

        private void RefreshBtns()
        {
            bool showPre = false;
            bool showNext = false;
            // A neighbour of zero or below, including the -1 returned at either end, hides the
            // matching arrow.
            int preAvatarID = GetNeiborAvatar(currentSelectAvatarID, -1);
            int nextAvatarID = GetNeiborAvatar(currentSelectAvatarID, 1);
            if (preAvatarID > 0)
            {
                showPre = true;
            }

            if (nextAvatarID > 0)
            {
                showNext = true;
            }

            view.RefreshBtns(showPre, showNext);
        }

        private int GetNeiborAvatar(int avatarID, int direction)
        {
            int ret = -1;
            List<int> avatarRet = user.avatarData.GetAvatarIDOfType(avatarID);
            // Sorting puts the IDs in ascending order: [305, 301, 303] becomes [301, 303, 305].
            // From 303, the previous is 301 and the next is 305. From 305, the next index is 3,
            // past the end, so -1 is returned.
            avatarRet.Sort();
            // If avatarID is not in the list, IndexOf gives -1. A forward step then lands on index
            // 0 and returns the lowest ID, while a backward step returns -1.
            int findex = avatarRet.IndexOf(avatarID);
            if (direction > 0)
            {
                findex += 1;
                if (findex < avatarRet.Count)
                {
                    return avatarRet[findex];
                }
            }
            else if (direction < 0)
            {
                findex -= 1;
                if (findex >= 0)
                {
                    return avatarRet[findex];
                }
            }

            // -1 is also returned for a direction of 0.
            return ret;
        }

        private void SetAvatarID(int avatarID)
        {
            currentSelectAvatarID = avatarID;
        }
    }
}
