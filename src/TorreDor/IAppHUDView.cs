/*
 * View contract for the top bar. It raises add-currency, add-energy, add-coin and setting events.
 * The caller pushes coin, currency, lives and energy values, the next-life text and the activity
 * config, and Refresh and RefreshLabel redraw it.
 */
using System;

using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAppHUDView : IWireableView, IMediatableView {
		event Action onAddCurrency;
        event Action onAddEnergy;
        event Action onAddCoin;
        
        event Action onSetting;
        
        string nextLiveAtText { set; }
        string currencyText { set; }
        string coinText { set; }

        /// <summary>
        /// lives is set as an int while energy is set as a string.
        /// </summary>
        int lives { set; }
        string energy { set; }
		
		void Refresh();

        void RefreshCoin(int coin);
        void RefreshCurrency(int currency);
        void SetUseEnergy(bool useEnergy);
        void RefreshLabel();
        void SetActivity(IActivityConfig activity);
        void ShowSetting(bool show);
        
        event Action onStartTestLevel; // 打Bug专用

    }
}
