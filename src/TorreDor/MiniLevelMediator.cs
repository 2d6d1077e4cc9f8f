/*
 * Drives the mini-level screen by hooking the view's button events and pushing data read from the
 * user's mini-level records into the view. RefreshView reads user.miniLevelData.currentMiniID and
 * then updates the start button, level progress, rescue animation, labels, shown avatar and skills
 * in that order. Clicking a mini character looks up the mini in the current theme whose avatar
 * type matches the click. RefreshLevelProgress then makes that mini current by writing
 * levelList.currentLevelIndex, dispatching the change signal and storing the mini ID back into
 * currentMiniID. The other refresh helpers read that ID, so it is the state they all share.
 */
using Alsanor.Strange.Mediators;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

namespace TorreDor
{

	public class MiniLevelMediator : ManagedMediator<IMiniLevelView>
	{
		[Inject]
		public IUser user{ get; set; }

		[Inject]
		public IMiniCharDic miniCharDic{ get; set; }

		[Inject]
		public ILevelList levelList{ get; set; }
		[Inject]
		public IThemeLevelList themeList{ get; set; }

		[Inject]
		public ICharacterInfoList avatarList{ get; set; }

		[Inject]
		public IAvatarAnimationList avatarAnimations{ get; set; }

		[Inject]
		public ISkillDic skillDic{ get; set; }

		[Inject]
		public UpdateAvatarProfileSignal updateAvatarProfileSignal { get; set; }

		[Inject]
		public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }

		/// <summary>
		/// TearDown removes exactly these four handlers, so the two lists must stay in step or
		/// handlers keep firing after teardown.
		/// </summary>
		protected override void WireUp ()
		{
			view.onCancel += OnCancel;
			view.onStartMiniGame += OnStartMiniGame;
			view.onClickMiniChar += OnClickMiniChar;
			view.onAvatar += OnAvatar;
		}

		protected override void TearDown ()
		{
			view.onCancel -= OnCancel;
			view.onStartMiniGame -= OnStartMiniGame;
			view.onClickMiniChar -= OnClickMiniChar;
			view.onAvatar -= OnAvatar;
		}

		protected override void OnEsc ()
		{
			base.OnEsc ();
			view.OnEsc ();
		}

		private void OnCancel ()
		{
			audioService.Play (AudioId.NeutralButton, true);
			// Unlike the other dispatches, this string carries no _screenId prefix.
			managedViewEvent.Dispatch ("!Cancel");
		}

		private void OnStartMiniGame ()
		{
			audioService.Play (AudioId.NeutralButton, true);
			managedViewEvent.Dispatch (_screenId + "!ShowMiniStart");
		}

		private void OnAvatar ()
		{
			// The avatar linked to the current mini becomes the fighting avatar before the profile
			// signal and the screen switch, so both see the new ID.
			ICharacterInfo avatarInfo = avatarList.GetCharacterByMiniID (user.miniLevelData.currentMiniID);
			user.avatarData.currentFightAvatarID = avatarInfo.id;
			updateAvatarProfileSignal.Dispatch (avatarInfo.id);
			audioService.Play (AudioId.NeutralButton, true);
			managedViewEvent.Dispatch (_screenId + "!ShowAvatar");
		}

		private void OnClickMiniChar (int selectavatarType)
		{
			// Only minis of the theme that contains the map's start level are searched, and the
			// first one whose avatar type equals the selection wins. If none matches, nothing is
			// refreshed.
			IThemeLevel currentThemeLevel = themeList.getThemeByLevel (user.currentMapStartLevel);
			List<IMiniChar> miniCharItems = miniCharDic.GetMiniCharsByID (currentThemeLevel.miniID);

			int avatarType = 0;
			IMiniChar miniChar = null;
			IMiniChar currentMiniChar = null;
			for (int i = 0; i < miniCharItems.Count; i++) {
				miniChar = miniCharItems [i];
				avatarType = avatarList.GetCharacterByMiniID (miniChar.id).GetAvatarType ();
				if (selectavatarType == avatarType) {
					currentMiniChar = miniChar;
					break;
				}
			}

			if(currentMiniChar != null)
			{
				RefreshStartBtn(currentMiniChar);
				RefreshLevelProgress(currentMiniChar.id);
			}
		}

		/// <summary>
		/// Sums stars at indices from start up to but not including end, clipped to the list
		/// length. For example, levelStars {3,2,1,0} with start 1 and end 3 gives 2+1=3, and a
		/// start at or past the count gives 0.
		/// </summary>
		private int GetStarsOfLevelRange (int start, int end)
		{
			List<int> levelStars = user.levelStars;
			if (start >= levelStars.Count) {
				return 0;
			}
			int totalLevelStars = 0;
			for (int i = start; i < levelStars.Count && i < end; i++) {
				totalLevelStars += levelStars [i];
			}
			return totalLevelStars;
		}

		/// <summary>
		/// Counts the stars earned inside the current theme, from its start_level up to the
		/// start_level of the next entry in themeLevels. For the last theme, int.MaxValue stands in
		/// as the end, so every remaining level counts.
		/// </summary>
		private int GetStarNum (int levelNum)
		{
			IThemeLevel currentThemeLevel = themeList.getThemeByLevel (user.currentMapStartLevel);
			int currentIndex = themeList.themeLevels.IndexOf (currentThemeLevel);
			if (currentIndex + 1 >= themeList.themeLevels.Count) {
				return GetStarsOfLevelRange (currentThemeLevel.start_level, int.MaxValue);
			}
			IThemeLevel nextThemeLevel = themeList.themeLevels [currentIndex + 1];
			return GetStarsOfLevelRange (currentThemeLevel.start_level, nextThemeLevel.start_level);
		}

		public override void RefreshView ()
		{
			audioService.Play (AudioId.MenuAppearance, true);
			int miniID = user.miniLevelData.currentMiniID;
			IMiniChar miniChar = miniCharDic.getMiniCharByID (miniID);

			int hasStars = GetStarNum (user.currentMapStartLevel);
			IThemeLevel currentThemeLevel = themeList.getThemeByLevel (user.currentMapStartLevel);

			List<IMiniChar> miniCharItems = miniCharDic.GetMiniCharsByID (currentThemeLevel.miniID);
			// The localized name is written onto the shared theme object, replacing whatever
			// themeName held.
			currentThemeLevel.themeName = localizationService.GetText (currentThemeLevel.themeName_key);

			// RefreshLevelProgress stores miniChar.id, the same ID read above, back into
			// currentMiniID, so the helpers after it read the same mini.
			RefreshStartBtn (miniChar);
			RefreshLevelProgress (miniChar.id);

			RefreshMiniStateAnimation (user.miniLevelData.currentMiniID);
			RefreshLabels ();
			RefreshAvatarAnimation ();
			RefreshSkill ();
			view.OnShow ();
		}

		void RefreshSkill()
		{
			ICharacterInfo fightAvatarInfo = avatarList.GetCharacterByMiniID (user.miniLevelData.currentMiniID);
			IMiniChar miniChar = miniCharDic.getMiniCharByID (user.miniLevelData.currentMiniID);
			bool isGotMini = user.miniLevelData.isMapMiniGot (miniChar.id);
			ISkill nakedSkill = skillDic.getSkillByID (fightAvatarInfo.default_skill);
			ISkill miniSkill = skillDic.getSkillByID (miniChar.skill_id);

			view.RefreshSkill (nakedSkill, miniSkill, isGotMini);

		}

		void RefreshAvatarAnimation()
		{
			ICharacterInfo fightAvatarInfo = avatarList.GetCharacterByMiniID (user.miniLevelData.currentMiniID);
			IAvatarAnimation animation = avatarAnimations.GetAnimationOfType (fightAvatarInfo.id, new List<int> (), 0, "idle");

			view.RefreshShowAvatar (fightAvatarInfo, animation);



		}

		void RefreshLabels()
		{
			ICharacterInfo fightAvatarInfo = avatarList.GetCharacterByMiniID (user.miniLevelData.currentMiniID);
			bool isGotMini = user.miniLevelData.isMapMiniGot (user.miniLevelData.currentMiniID);
			IMiniChar miniChar = miniCharDic.getMiniCharByID (user.miniLevelData.currentMiniID);
			string subTitle;
			string reward;
			if(isGotMini)
			{
				subTitle = localizationService.GetText ("miniend_sub_title", localizationService.GetText (miniChar.minichar_name));
				reward = localizationService.GetText ("miniend_reward", localizationService.GetText (fightAvatarInfo.avatar_name));

			}else
			{
				subTitle = localizationService.GetText ("ministart_sub_title", localizationService.GetText (miniChar.minichar_name));
				reward = localizationService.GetText ("ministart_reward", localizationService.GetText (miniChar.minichar_name), localizationService.GetText (fightAvatarInfo.avatar_name));

			}
			view.SetLabels (subTitle, reward);
		}

		void RefreshMiniStateAnimation (int miniID)
		{
			List<int> levelScore = user.miniLevelData.GetLevelScoresByID (miniID);
			// Three or more recorded scores switch the rescue animation from the lock sequence (0)
			// to the unlock sequence (1).
			int state = 0;
			if (levelScore.Count >= 3) {
				state = 1;
			}
			view.RefreshMiniAniState (miniID, state);
		}

		/// <summary>
		/// The start button shows when the theme's stars reach unlock_stars or the mini is already
		/// unlocked, and fewer than three of its levels have scores. Otherwise the view shows the
		/// avatar button. For example, with unlock_stars 30, 25 stars and no unlock the result is
		/// false; with 30 stars and two scores it is true.
		/// </summary>
		void RefreshStartBtn (IMiniChar miniChar)
		{
			bool mButtonState = false;
			int hasStars = GetStarNum (user.currentMapStartLevel);
			bool hasChar = user.miniLevelData.IsMapMiniUnlock (miniChar.id);

			if (hasStars >= miniChar.unlock_stars || hasChar) {
				List<int> miniLevelScore = user.miniLevelData.GetLevelScoresByID (miniChar.id);
				if (miniLevelScore.Count < 3 && !mButtonState) {
					mButtonState = true;
				}

			}

			view.SetStartBtnState (mButtonState);
		}


		/// <summary>
		/// Steps run in this order: progress slots first, then the next level index and its signal,
		/// and currentMiniID is written last.
		/// </summary>
		void RefreshLevelProgress (int miniID)
		{
			IMiniChar currentMinichar = miniCharDic.getMiniCharByID (miniID);

			List<int> miniLevelScore = user.miniLevelData.GetLevelScoresByID (miniID);
			List<int> states = GetLevelScoreState (miniLevelScore);

			view.SetLevelsProgress (states);

			int miniLevel = GetMiniLevel (miniID);
			levelList.currentLevelIndex = miniLevel;
			currentLevelIndexChanged.Dispatch ();

			user.miniLevelData.currentMiniID = miniID;

		}

		/// <summary>
		/// The number of recorded scores is used as an index into mini_levels. With one score and
		/// levels {101,102,103} this returns 102. Once every level has a score it returns -1, which
		/// is stored as the current level index.
		/// </summary>
		private int GetMiniLevel (int miniID)
		{
			int playedCount = user.miniLevelData.GetLevelScoresByID (miniID).Count;
			List<int> miniLevels = miniCharDic.getMiniCharByID (miniID).mini_levels;
			if (playedCount < miniLevels.Count) {
				return miniLevels [playedCount];
			}
			return -1;
		}

		/// <summary>
		/// Builds exactly three slot states. Indices below the score count are GOT, the index equal
		/// to the count is GETTING, and the rest are NO. For example, one score gives {GOT,
		/// GETTING, NO}, and three or more scores give all GOT.
		/// </summary>
		private List<int> GetLevelScoreState (List<int> miniLevelScore)
		{
			List<int> states = new List<int> ();
			for (int i = 0; i < 3; i++) {
				int mstate = MiniCharItem.STATE_NO;
				if (i < miniLevelScore.Count) {
					mstate = MiniCharItem.STATE_GOT;
				} else if (i == miniLevelScore.Count) {
					mstate = MiniCharItem.STATE_GETTING;
				} else {
					mstate = MiniCharItem.STATE_NO;
				}
				states.Add (mstate);
			}
			return states;
		}

	}

}
