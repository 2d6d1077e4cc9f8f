/*
 * Contract for the level unlock screen.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    /// <summary>
    /// Each unlock currency, friend points (FP) or coins, has its own pair of events and its own
    /// cost and confirm texts. SwitchToFP and SwitchToCoin move between the two.
    /// </summary>
    public interface ILevelUnlockView : IWireableView, IMediatableView
    {
        event System.Action onCancel;
        event System.Action unlockWithFP;
        event System.Action unlockWithCoin;
        event System.Action confirUnlockWithFP;
        event System.Action confirUnlockWithCoin;

        /// <summary>
        /// These texts take ready-made strings, so any number formatting happens before they are
        /// set.
        /// </summary>
        string totalFP { set; }
        string costFP { set; }
        string costCoin { set; }
        string confirmFP { set; }
        string confirmCoin { set; }

        void SwitchToFP();
        void SwitchToCoin();
        void ShowOutOf(string title, string desc);
    }
}
