/*
 * The main avatar screen: the shown avatar (its figure, name and theme, full-set mark), its detail
 * (skill, items with an owned flag, buffs, mini character), the list of avatars, the tab bar of
 * avatar types (open, active, new and recommended marks), the fight button and the score-up
 * numbers. The mediator hands the user over with InitBackpack and shows the screen with OnShow.
 * The button handlers raise onBack, onCancel, onFight, onGacha, onTabChange, onRefreshShowAvatar
 * (a chosen avatar), onGetMiniChar and onGetScoreUp; onApplicationQuit is raised when the
 * application quits while the screen is up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using calmefen;

namespace TorreDor
{
    /// <summary>
    /// Keeps screen state between mediator calls. _currentAvatarId follows whichever refresh set it
    /// last and goes out with onRefreshShowAvatar and onGetScoreUp; _currentItems and _miniChar
    /// hold the last shown items and mini; _state decides what escape does. The refresh methods set
    /// labels and marks directly, except RefreshShowAvatar, which clears the figure container and
    /// builds a new figure from a prefab. Every button handler raises its event only when LockUI
    /// returns true and a listener is attached; the quit hook skips LockUI.
    /// </summary>
    public class AvatarView : WireableView, IAvatarView
    {
        public event Action<int> onTabChange;
        public event Action onBack;
        public event Action onFight;
        public event Action onCancel;
        public event Action onGacha;
        public event Action<IMiniChar> onGetMiniChar;
        public event Action<int> onRefreshShowAvatar;
        public event Action onApplicationQuit;
        public event Action<int, List<int>> onGetScoreUp;

        /// <summary>
        /// The list view and the detail view of an avatar (SetState).
        /// </summary>
        public const int STATE_LIST = 0;
        public const int STATE_DETAIL = 1;

        /// <summary>
        /// The figure prefab path is this folder followed by the avatar id.
        /// </summary>
        private const string AVATAR_PREFAB_PATH = "Prefabs/Avatar/";

        public GameObject listPanel;
        public GameObject detailPanel;

        public GameObject avatarContainer;
        public UILabel avatarNameLabel;
        public UILabel themeLabel;
        public GameObject fullSetMark;

        public UILabel skillLabel;
        public UILabel itemsLabel;
        public UILabel buffsLabel;
        public GameObject newItemMark;

        public GameObject miniGroup;
        public UILabel miniNameLabel;
        public UISprite miniIcon;
        public GameObject miniGotMark;
        public GameObject miniAnimation;

        public UILabel avatarListLabel;

        /// <summary>
        /// One tab per avatar type, by type number starting at 0.
        /// </summary>
        public List<GameObject> tabs = new List<GameObject>();
        /// <summary>
        /// The mark lists are indexed by type, like tabs. Each loop walks its own list, so a
        /// shorter list just leaves the last types unmarked.
        /// </summary>
        public List<GameObject> tabActiveMarks = new List<GameObject>();
        public List<GameObject> tabNewMarks = new List<GameObject>();
        public List<GameObject> tabRecommendMarks = new List<GameObject>();

        public UIButton fightButton;
        public GameObject gachaButton;

        public GameObject scoreUpGroup;
        public UILabel totalScoreLabel;
        public UILabel normalScoreLabel;
        public UILabel skillScoreLabel;
        public UILabel chargeScoreLabel;

        private IUser _user;
        private ILocalizationService _localization;
        /// <summary>
        /// The state starts on the list; OnEsc uses it to choose between closing the detail and
        /// leaving.
        /// </summary>
        private int _state = STATE_LIST;
        private int _currentAvatarId;
        private IMiniChar _miniChar;
        private List<int> _currentItems = new List<int>();
        private List<int> _openAvatarTypes = new List<int>();

        /// <summary>
        /// The localization kept here is optional for the mini name, which falls back to the raw
        /// minichar_name when it is null.
        /// </summary>
        public void InitBackpack(IUser user, ILocalizationService localization)
        {
            _user = user;
            _localization = localization;
        }

        public void OnShow()
        {
            // Each showing starts on the list, with the score-up numbers hidden until SetScoreUp
            // is called.
            SetState(STATE_LIST);
            NGUITools.SetActive(scoreUpGroup, false);
        }

        public void RefreshShowAvatar(ICharacterInfo avatar, List<int> items, int miniID, IAvatarAnimation animation, bool isFullSet)
        {
            _currentAvatarId = avatar.id;
            // A null item list becomes empty, so the animation and the score-up request still get
            // a list.
            _currentItems = items ?? new List<int>();
            NGUITools.SetActive(fullSetMark, isFullSet);
            // Earlier figures are removed first; a missing prefab then leaves none.
            CleanGAF();
            GameObject prefab = ResourcesEx.LoadResourcesOrLocal(AVATAR_PREFAB_PATH + avatar.id) as GameObject;
            if (prefab == null)
            {
                return;
            }
            GameObject avatarObj = Instantiate(prefab);
            FrameAnimation frame = avatarObj.GetComponent<FrameAnimation>();
            if (frame != null && animation != null)
            {
                // The frame layers come from the animation for the current items and mini. They
                // are set only when the prefab has a FrameAnimation and an animation is given.
                frame.SetAnimationLayer(animation.GetFrameAnimation(_currentItems, miniID), 70, true);
            }
            // The figure is parented, reset to the container's origin at unit scale, and activated
            // so an inactive prefab still shows.
            avatarObj.transform.SetParent(avatarContainer.transform);
            avatarObj.transform.localPosition = Vector3.zero;
            avatarObj.transform.localScale = Vector3.one;
            avatarObj.SetActive(true);
            avatarObj.name = avatar.id.ToString();
        }

        public void RefreshShowAvatarDetail(ICharacterInfo avatar, ISkill avatarSkill, List<KeyValuePair<IAvatarItem, bool>> items, ILocalizationService localService, int newItemID, bool isGotMini, List<IBuff> buffs)
        {
            // The detail also moves _currentAvatarId, which later score-up requests send.
            _currentAvatarId = avatar.id;
            skillLabel.text = avatarSkill == null ? "" : avatarSkill.effect;
            int owned = 0;
            bool hasNew = false;
            foreach (KeyValuePair<IAvatarItem, bool> item in items)
            {
                if (item.Value)
                {
                    owned++;
                }
                if (item.Key.id == newItemID)
                {
                    hasNew = true;
                }
            }
            // Example: four items of which three are owned read 3/4. The new mark shows when any
            // item's id equals newItemID.
            itemsLabel.text = owned + "/" + items.Count;
            NGUITools.SetActive(newItemMark, hasNew);
            List<string> buffNames = new List<string>();
            if (buffs != null)
            {
                foreach (IBuff buff in buffs)
                {
                    buffNames.Add(localService.GetText(buff.buff_name));
                }
            }
            // Buff names go one per line; no buffs or a null list give an empty label.
            buffsLabel.text = string.Join("\n", buffNames);
            // RefreshMiniAvatar sets the same mark, so when both run, the later call decides it.
            NGUITools.SetActive(miniGotMark, isGotMini);
        }

        public void RefreshMiniAvatar(IMiniChar miniChar, ISkill skill, bool isMiniGot)
        {
            _miniChar = miniChar;
            // No mini hides the group and leaves _miniChar null, which makes OnGetMiniChar do
            // nothing.
            NGUITools.SetActive(miniGroup, miniChar != null);
            if (miniChar == null)
            {
                return;
            }
            miniNameLabel.text = _localization == null ? miniChar.minichar_name : _localization.GetText(miniChar.minichar_name);
            // An empty icon name keeps the sprite already shown.
            if (!string.IsNullOrEmpty(miniChar.icon))
            {
                miniIcon.spriteName = miniChar.icon;
            }
            NGUITools.SetActive(miniGotMark, isMiniGot);
        }

        public void RefreshAvatars(IList<KeyValuePair<ICharacterInfo, bool>> avatars, Dictionary<int, List<IAvatarItem>> avatar_items_map, Dictionary<int, IAvatarAnimation> avatar_animation_map, int selectAvatar, ISkill skill, List<int> isGotMini)
        {
            int got = 0;
            foreach (KeyValuePair<ICharacterInfo, bool> pair in avatars)
            {
                if (pair.Value)
                {
                    got++;
                }
            }
            // Counts the pairs flagged true, so two of five read 2/5. The selected avatar becomes
            // the current one.
            avatarListLabel.text = got + "/" + avatars.Count;
            _currentAvatarId = selectAvatar;
        }

        public void RefreshFightBtn(bool canFight)
        {
            fightButton.isEnabled = canFight;
        }

        public void RefreshAvatarTabBar(int currentAvatarType, List<ICharacterInfo> nakedAvatars, List<int> openAavatarTypes)
        {
            // A null list counts as no open types; tab i shows only when type i is open.
            _openAvatarTypes = openAavatarTypes ?? new List<int>();
            for (int i = 0; i < tabs.Count; i++)
            {
                NGUITools.SetActive(tabs[i], _openAvatarTypes.Contains(i));
            }
            // Both arguments are the current type, so its active mark lights.
            RefreshAvatarTabBarActive(currentAvatarType, currentAvatarType);
        }

        public void RefreshRecommandAvatarView(int currentAvatarType, int recommdAvatarType)
        {
            for (int i = 0; i < tabRecommendMarks.Count; i++)
            {
                // The recommended mark shows on the recommended type's tab, except when that tab
                // is the current one.
                NGUITools.SetActive(tabRecommendMarks[i], i == recommdAvatarType && i != currentAvatarType);
            }
        }

        public void RefreshAvatarTabBarActive(int activeAvatar, int currentTabAvatar)
        {
            for (int i = 0; i < tabActiveMarks.Count; i++)
            {
                // Lights the active mark whose index equals currentTabAvatar and clears the rest.
                NGUITools.SetActive(tabActiveMarks[i], i == currentTabAvatar);
            }
        }

        public void RefreshAvatarTabBarNew(int currentAvatarType, List<int> newAvatarType)
        {
            for (int i = 0; i < tabNewMarks.Count; i++)
            {
                // A null list marks no tab, and the current type's tab never shows the new mark.
                NGUITools.SetActive(tabNewMarks[i], newAvatarType != null && newAvatarType.Contains(i) && i != currentAvatarType);
            }
        }

        /// <summary>
        /// The gacha button shows from the gacha entry's unlock level on.
        /// </summary>
        public void UnlockEntry(IUnlockConfigList config, int curr_level)
        {
            // Example: with an unlock level of 10, level 9 hides the button and level 10 shows it.
            NGUITools.SetActive(gachaButton, curr_level >= config.GetUnlockLevel(UnlockEntryType.GachaEntry));
        }

        public void SetState(int state)
        {
            _state = state;
            // Exactly one panel shows for the two states; any other value hides both.
            NGUITools.SetActive(listPanel, state == STATE_LIST);
            NGUITools.SetActive(detailPanel, state == STATE_DETAIL);
        }

        public void SetMiniAnimation(int miniID, bool state)
        {
            NGUITools.SetActive(miniAnimation, state);
        }

        public void SetScoreUp(int total, int normal, int skill, int charge)
        {
            // Setting the numbers also shows the group that OnShow hides.
            NGUITools.SetActive(scoreUpGroup, true);
            totalScoreLabel.text = total.ToString();
            normalScoreLabel.text = normal.ToString();
            skillScoreLabel.text = skill.ToString();
            chargeScoreLabel.text = charge.ToString();
        }

        public void SetAvatarName(string name, string theme)
        {
            avatarNameLabel.text = name;
            themeLabel.text = theme;
        }

        /// <summary>
        /// Removes the avatar figures built for the screen.
        /// </summary>
        public void CleanGAF()
        {
            // Destroys every child of the container, not only the last figure.
            NGUITools.DestroyChildren(avatarContainer.transform);
        }

        /// <summary>
        /// Escape closes the detail first, then leaves the screen.
        /// </summary>
        public void OnEsc()
        {
            if (_state == STATE_DETAIL)
            {
                SetState(STATE_LIST);
            }
            else
            {
                OnBack();
            }
        }

        private void OnApplicationQuit()
        {
            // The quit is passed on without the LockUI check.
            if (onApplicationQuit != null)
            {
                onApplicationQuit();
            }
        }

        public void OnBack()
        {
            // Each button handler checks LockUI before its listener, so nothing is raised while
            // LockUI returns false.
            if (LockUI() && onBack != null)
            {
                onBack();
            }
        }

        public void OnCancel()
        {
            if (LockUI() && onCancel != null)
            {
                onCancel();
            }
        }

        public void OnFight()
        {
            if (LockUI() && onFight != null)
            {
                onFight();
            }
        }

        public void OnGacha()
        {
            if (LockUI() && onGacha != null)
            {
                onGacha();
            }
        }

        public void OnTabClick(int type)
        {
            if (LockUI() && onTabChange != null)
            {
                onTabChange(type);
            }
        }

        public void OnShowDetail()
        {
            if (LockUI())
            {
                // The state switches to detail before the event, so the mediator's detail refresh
                // fills a visible panel; the id sent is the last one set.
                SetState(STATE_DETAIL);
                if (onRefreshShowAvatar != null)
                {
                    onRefreshShowAvatar(_currentAvatarId);
                }
            }
        }

        public void OnGetMiniChar()
        {
            // Nothing is raised when no mini character is shown.
            if (_miniChar != null && LockUI() && onGetMiniChar != null)
            {
                onGetMiniChar(_miniChar);
            }
        }

        public void OnScoreUp()
        {
            if (LockUI() && onGetScoreUp != null)
            {
                // Sends the last shown avatar id with the item ids from RefreshShowAvatar.
                onGetScoreUp(_currentAvatarId, _currentItems);
            }
        }
    }
}
