/*
 * Mediates the main avatar screen: shows the fighting avatar (its figure, name and theme, the
 * avatars of its type and the tab bar of avatar types), switches the shown avatar by tab, fills
 * the detail with the avatar's items, buffs and mini character, totals the score-up of its items,
 * sends the player to the mini level of a mini character not yet got, and on fight makes the shown
 * avatar, when owned, the fighting one (UpdateFightAvatarSignal, saved) and goes back. It also
 * leaves for the gacha, or back.
 */
using System.Collections.Generic;

namespace TorreDor
{
    /// <summary>
    /// ShowAvatar is the hub: RefreshView opens on the current fighting avatar, tab changes call it
    /// again, and it records showAvatarID, which OnFight later reads. Avatar ids carry their type:
    /// id / CHARACTER_NUM_LIMIT is the type, and type * CHARACTER_NUM_LIMIT is that type's base
    /// avatar; tabs, new marks and the recommended mark use the same arithmetic. OwnedAvatars works
    /// out ownership afresh from item and mini data on each call. The detail panel is filled
    /// separately, when the view asks through onRefreshShowAvatar.
    /// </summary>
    public class AvatarMediator : ManagedMediator<IAvatarView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ICharacterInfoList characterInfoList { get; set; }

        [Inject]
        public IAvatarItemDic avatarItemDic { get; set; }

        [Inject]
        public IAvatarAnimationList avatarAnimations { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public IBuffDic buffDic { get; set; }

        [Inject]
        public IThemeLevelList themeList { get; set; }

        [Inject]
        public IUnlockConfigList unlockConfig { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public UpdateFightAvatarSignal updateFightAvatarSignal { get; set; }

        [Inject]
        public UpdateAvatarProfileSignal updateAvatarProfileSignal { get; set; }

        /// <summary>
        /// The avatar the screen shows, which fight makes the fighting one.
        /// </summary>
        private int showAvatarID;

        /// <summary>
        /// Cancel and back both go to OnBack; TearDown removes the same nine handlers.
        /// </summary>
        protected override void WireUp()
        {
            view.onBack += OnBack;
            view.onCancel += OnBack;
            view.onFight += OnFight;
            view.onGacha += OnGacha;
            view.onTabChange += OnTabChange;
            view.onRefreshShowAvatar += OnRefreshShowAvatar;
            view.onGetMiniChar += OnGetMiniChar;
            view.onGetScoreUp += OnGetScoreUp;
            view.onApplicationQuit += OnApplicationQuit;
        }

        protected override void TearDown()
        {
            view.onBack -= OnBack;
            view.onCancel -= OnBack;
            view.onFight -= OnFight;
            view.onGacha -= OnGacha;
            view.onTabChange -= OnTabChange;
            view.onRefreshShowAvatar -= OnRefreshShowAvatar;
            view.onGetMiniChar -= OnGetMiniChar;
            view.onGetScoreUp -= OnGetScoreUp;
            view.onApplicationQuit -= OnApplicationQuit;
        }

        public override void RefreshView()
        {
            // The user and localization go to the view first, and OnShow resets it to the list
            // with the score-up hidden; only then does ShowAvatar fill it.
            view.InitBackpack(user, localizationService);
            view.UnlockEntry(unlockConfig, user.maxLevelIndex);
            view.OnShow();
            ShowAvatar(user.avatarData.currentFightAvatarID);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        /// <summary>
        /// The avatars owned: those with items or given, and those whose mini character is got.
        /// </summary>
        private List<int> OwnedAvatars()
        {
            // This runs again on each use, so items or minis gained while the screen is up count
            // at once.
            return characterInfoList.GetAllAvatarID(user.avatarData.GetAllAvatarIDByItem(), user.miniLevelData.GetAllMini());
        }

        private void ShowAvatar(int avatarID)
        {
            ICharacterInfo avatar = characterInfoList.GetCharacterByID(avatarID);
            // An unknown id changes nothing, so showAvatarID and the fight target stay on the
            // previous avatar.
            if (avatar == null)
            {
                return;
            }
            showAvatarID = avatarID;
            // With the limit written L, avatar 2L+5 is type 2, and its tab's base avatar is 2L.
            int type = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT;
            List<int> owned = OwnedAvatars();
            List<int> allMini = user.miniLevelData.GetAllMini();

            List<int> items = user.avatarData.GetItemIDOfAvatar(avatarID);
            int miniID = user.miniLevelData.GetMiniIDByAvatar(avatar);
            // Full set means the avatar's mini is got and the count of got item ids equals the
            // count of its items; counts are compared, not the ids themselves.
            bool isFullSet = user.miniLevelData.isMapMiniGot(avatar.miniChar) && avatar.getItemsID().Count == items.Count;
            view.RefreshShowAvatar(avatar, items, miniID, avatarAnimations.GetAnimationOfType(avatarID, items, miniID, "idle"), isFullSet);
            IThemeLevel theme = themeList.getThemeByID(avatar.themeID);
            // A missing theme gives an empty theme label rather than a failed lookup.
            view.SetAvatarName(localizationService.GetText(avatar.avatar_name), theme == null ? "" : localizationService.GetText(theme.themeName_key));

            // For every avatar of this type, the got items and an idle animation are collected by
            // id; a positive mini id puts the avatar in gotMini.
            var avatars = characterInfoList.GetAvatarMapOfType(owned, allMini, avatarID);
            var itemsMap = new Dictionary<int, List<IAvatarItem>>();
            var animationMap = new Dictionary<int, IAvatarAnimation>();
            var gotMini = new List<int>();
            foreach (KeyValuePair<ICharacterInfo, bool> pair in avatars)
            {
                int id = pair.Key.id;
                List<int> got = user.avatarData.GetItemIDOfAvatar(id);
                int mini = user.miniLevelData.GetMiniIDByAvatar(pair.Key);
                itemsMap[id] = avatarItemDic.GetAvatarGotItems(got);
                animationMap[id] = avatarAnimations.GetAnimationOfType(id, got, mini, "idle");
                if (mini > 0)
                {
                    gotMini.Add(id);
                }
            }
            view.RefreshAvatars(avatars, itemsMap, animationMap, avatarID, skillDic.getSkillByID(avatar.default_skill), gotMini);

            var nakedAvatars = new List<ICharacterInfo>();
            var openTypes = new List<int>();
            // There is one tab per open type. Only the first open id of a type adds it, and the
            // tab shows the type's base avatar, so open ids L+3 and L+7 give one tab for type 1
            // with avatar L.
            foreach (int openID in characterInfoList.GetOpenAvatarIDByLevel(user.maxLevelIndex))
            {
                int openType = openID / CharacterConstants.CHARACTER_NUM_LIMIT;
                if (!openTypes.Contains(openType))
                {
                    openTypes.Add(openType);
                    nakedAvatars.Add(characterInfoList.GetCharacterByID(openType * CharacterConstants.CHARACTER_NUM_LIMIT));
                }
            }
            view.RefreshAvatarTabBar(type, nakedAvatars, openTypes);
            var newTypes = new List<int>();
            // New avatar ids become types the same way as tabs, so several new avatars of one type
            // mark a single tab.
            foreach (int newID in uiState.avatarState.getNewAvatarID)
            {
                newTypes.Add(newID / CharacterConstants.CHARACTER_NUM_LIMIT);
            }
            view.RefreshAvatarTabBarNew(type, newTypes);
            view.RefreshRecommandAvatarView(type, uiState.avatarState.recommandAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT);
            // Fight is enabled only for an owned avatar; OnFight checks ownership again.
            view.RefreshFightBtn(owned.Contains(avatarID));
        }

        /// <summary>
        /// A tab shows the owned avatar of that type with the most items, else the type's base
        /// avatar.
        /// </summary>
        void OnTabChange(int type)
        {
            audioService.Play(AudioId.NeutralButton);
            int avatarType = type * CharacterConstants.CHARACTER_NUM_LIMIT;
            int best = user.avatarData.GetBestChar(avatarType);
            // A best result of 0 or less falls back to the base avatar of the type.
            ShowAvatar(best > 0 ? best : avatarType);
        }

        void OnRefreshShowAvatar(int avatarID)
        {
            // This uses the id the view sends, the avatar it last showed, not showAvatarID.
            ICharacterInfo avatar = characterInfoList.GetCharacterByID(avatarID);
            if (avatar == null)
            {
                return;
            }
            List<int> got = user.avatarData.GetItemIDOfAvatar(avatarID);
            var buffs = new List<IBuff>();
            foreach (IAvatarItem item in avatarItemDic.GetAvatarGotItems(got))
            {
                foreach (int buffID in item.GetBuffList())
                {
                    IBuff buff = buffDic.getBuffById(buffID);
                    // Buff ids of 0 or less, and ids with no buff, are left out of the detail
                    // list.
                    if (buffID > 0 && buff != null)
                    {
                        buffs.Add(buff);
                    }
                }
            }
            bool isMiniGot = user.miniLevelData.isMapMiniGot(avatar.miniChar);
            // The gacha's new item id lets the view mark the item whose id matches it.
            view.RefreshShowAvatarDetail(avatar, skillDic.getSkillByID(avatar.default_skill), avatarItemDic.GetAvatarItemState(avatar, got),
                localizationService, uiState.gachaState.newItemID, isMiniGot, buffs);
            IMiniChar miniChar = miniCharDic.getMiniCharByID(avatar.miniChar);
            // The mini skill is looked up only when the mini character exists; a null mini hides
            // the mini group.
            view.RefreshMiniAvatar(miniChar, miniChar == null ? null : skillDic.getSkillByID(miniChar.skill_id), isMiniGot);
        }

        /// <summary>
        /// A mini character is got by playing its mini level.
        /// </summary>
        void OnGetMiniChar(IMiniChar miniChar)
        {
            audioService.Play(AudioId.NeutralButton);
            // The chosen mini id is stored on the user data before the screen event is dispatched.
            user.miniLevelData.currentMiniID = miniChar.id;
            managedViewEvent.Dispatch("!ShowMiniLevel");
        }

        /// <summary>
        /// Totals the buffs of the avatar's items: normal score, skill score and skill charge.
        /// </summary>
        void OnGetScoreUp(int avatarID, List<int> itemIDs)
        {
            // Unknown buff ids are skipped. Example: two items with buffs of score 5, skill 0,
            // speed 2 and score 3, skill 1, speed 0 give normal 8, skill 1, charge 2 and a total
            // of 11.
            int normal = 0;
            int skill = 0;
            int charge = 0;
            foreach (IAvatarItem item in avatarItemDic.GetAvatarGotItems(itemIDs))
            {
                foreach (int buffID in item.GetBuffList())
                {
                    IBuff buff = buffDic.getBuffById(buffID);
                    if (buff != null)
                    {
                        normal += buff.score_up;
                        skill += buff.skill_up;
                        charge += buff.speed_up;
                    }
                }
            }
            view.SetScoreUp(normal + skill + charge, normal, skill, charge);
        }

        void OnBack()
        {
            audioService.Play(AudioId.NeutralButton);
            // The built avatar figures are removed before the back event goes out.
            view.CleanGAF();
            managedViewEvent.Dispatch("!Back");
        }

        /// <summary>
        /// Only an owned avatar can fight; the screen that opened this one (the level start)
        /// refreshes its avatar on UpdateFightAvatarSignal.
        /// </summary>
        void OnFight()
        {
            audioService.Play(AudioId.NeutralButton);
            // A shown avatar that isn't owned leaves the fighting avatar and the save untouched.
            if (!OwnedAvatars().Contains(showAvatarID))
            {
                return;
            }
            // The user data is set before the signals and the save are dispatched; OnBack then
            // clears the figures and leaves.
            user.avatarData.currentFightAvatarID = showAvatarID;
            updateFightAvatarSignal.Dispatch(showAvatarID);
            updateAvatarProfileSignal.Dispatch(showAvatarID);
            saveUser.Dispatch(false);
            OnBack();
        }

        void OnGacha()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShowGacha");
        }

        void OnApplicationQuit()
        {
            // Quitting is passed on as an escape through escSignal.
            escSignal.Dispatch();
        }
    }
}
