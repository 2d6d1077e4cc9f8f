/*
 * Declares a dice view whose bonusItem and audioService are set-only; SetDiceResult takes a
 * Custem_Level_Item.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IStartDiceView : IWireableView, IMediatableView
	{
		event Action StartDice;
		event Action onCancel;

		Custem_Level_Item bonusItem {set;}

		IAudioService audioService { set; }

        bool isFirstTime { set; }

		void SetDiceResult(Custem_Level_Item item);
	}
}
