/*
 * Rank view that raises onClose, and onRangeComplete with an int, and fills its items from one
 * OfficialRankData package using the player's score, localization and settings.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IOfficialRankView : IWireableView ,IMediatableView
    {
        string titleText { set; }
        event Action onClose;

        void UpdateOfficialItems(OfficialRankData package, int type, int playerScore, ILocalizationService localization, ISettings settings, bool showFlower);
        event Action<int> onRangeComplete;
    }
}
