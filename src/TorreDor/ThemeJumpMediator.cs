/*
 * Builds the theme-jump list. Each theme that starts at a main level the player has reached gets
 * an entry with its localized name, id, stars earned against the theme's star total, start level,
 * and whether the player's current map lies in it. The selection is then centered. Choosing an
 * entry dispatches the jump signal with that theme's start level; cancel plays a sound and sends
 * "!Cancel".
 */
using System;
using System.Collections.Generic;

namespace TorreDor
{
	public class ThemeJumpMediator : ManagedMediator<IThemeJumpView>
	{
		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public JumpToLevelSignal jumpToLevelSignal { get; set; }

		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public IThemeLevelList themeList { get; set; }

		protected override void WireUp()
		{
			view.onCancel += OnClose;
			view.onJumpTo += OnJumpTo;
		}

		public override void RefreshView()
		{
			// Caps the player's max level index at settings.maxLevel - 1; for example, index 250
			// with maxLevel 200 gives 199.
			var curLevel = user.maxLevelIndex <= settings.maxLevel - 1 ? user.maxLevelIndex : settings.maxLevel - 1;
			for(var i=0; i < themeList.themeLevels.Count; i++)
			{
				var theme = themeList.themeLevels[i];
				if(LevelType.IsMainLevel(theme.start_level) && theme.start_level <= curLevel)
					view.AddThemeItem(localizationService.GetText(theme.themeName_key), theme.themeID.ToString(), GetStarsOfTheme(theme.start_level), theme.star, theme.start_level, IsLevelInTheme(user.currentMapStartLevel, theme.themeID));
			}
			
			view.Refresh();
			view.CenterSelect();
		}

		/// <summary>
		/// A theme spans from its start level up to, but not including, the next theme's start
		/// level, and the last theme in the list has no upper bound. Example: with starts 0, 20 and
		/// 40, level 25 belongs to the theme starting at 20.
		/// </summary>
		private	bool IsLevelInTheme(int curLevel, int themeID)
		{
			var curTheme = themeList.getThemeByID(themeID);
			var index = themeList.themeLevels.IndexOf(curTheme) + 1;
			if(index >= themeList.themeLevels.Count)
			{
				if(curLevel < curTheme.start_level)
					return false;
				return true;
			}
			var nextTheme = themeList.themeLevels[index];
			if(curLevel >= curTheme.start_level && curLevel < nextTheme.start_level)
				return true;
			return false;
		}

		/// <summary>
		/// Counts three stars per level, so the range covers star / 3 levels; for example, start 20
		/// with star 60 sums levels 20 to 39.
		/// </summary>
		private int GetStarsOfTheme(int mapStartLevel)
		{
			IThemeLevel theme = themeList.getThemeByLevel( mapStartLevel );
			return GetStarsOfLevelRange(theme.start_level,
			                            theme.start_level + (theme.star / 3) );
		}
		
		private int GetStarsOfLevelRange( int start, int end )
		{
			// Indices of 10000 or more are shifted down by 9000 before indexing levelStars; for
			// example, 10005 becomes 1005.
			if (start >= 10000)
				start = start - 9000;
			if (end >= 10000)
				end = end - 9000;
			
			List<int> levelStar = user.levelStars;
			// A range starting past the stored stars gives 0, and the loop also stops at the end
			// of the list.
			if ( start >= levelStar.Count )
				return 0;
			
			int starCount = 0;
			for (int i = start; i < levelStar.Count && i < end; i++)
			{
				starCount = starCount + levelStar[i];
			}
			return starCount;
		}

		protected override void TearDown()
		{
			view.onCancel -= OnClose;
			view.onJumpTo -= OnJumpTo;
		}

		private void OnClose()
		{
			audioService.Play(AudioId.NeutralButton, true);
			managedViewEvent.Dispatch("!Cancel");
		}
		
		protected override void OnEsc()
		{
			view.OnEsc();
			base.OnEsc();
		}

		private void OnJumpTo(int startlevel)
		{
			jumpToLevelSignal.Dispatch(startlevel);
		}

	}
}
