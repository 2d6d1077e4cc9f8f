/*
 * Themes are added one at a time with star counts, a start level and a selection flag, and
 * onJumpTo returns the chosen theme as an int.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IThemeJumpView : IWireableView , IMediatableView {
		
		void AddThemeItem(string themeName, string textureName, int currentstar, int totalstar, int startLevel, bool isSelected);

		void CenterSelect();

		event Action onCancel;
		event Action<int> onJumpTo;

		void OnEsc ();

	}
}
