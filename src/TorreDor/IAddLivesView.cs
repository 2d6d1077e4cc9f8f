/*
 * View contract for the add-lives dialog. It raises cancel, buy and ask-friends events. It
 * receives every label, the refill price, the next-life countdown and the buy button's enabled
 * state through write-only properties, so it exposes no state back.
 */
using System;

using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAddLivesView : IWireableView, IMediatableView {
	    event Action onCancel;
        event Action onBuyLives;
        event Action onAskFriends;
        string titleText { set; }
        string buyLivesText { set; }
        string buttonBuyLivesText { set; }
        string refillLivesPriceText { set; }    
        string askFriendsText { set; }
        string buttonAskFriendsText { set; }
        string nextLifeInText { set; }
        string nextLifeTimeText { set; }
        bool buyLivesEnabled { set; }
    }
}
