/*
 * Declares StrangeIoC signal classes for going to and returning from the background, refreshing
 * UI, social login state, delayed actions and purchases. The classes add no members. Each distinct
 * type lets injection bind its own listeners, and the generic arguments fix what a dispatch
 * carries and in what order.
 */
namespace TorreDor
{
	public class AwakeFromBackgroundSignal : strange.extensions.signal.impl.Signal {}
	public class GoToBackgroundSignal : strange.extensions.signal.impl.Signal {}

	public class UpdateAppUISignal : strange.extensions.signal.impl.Signal {}
	public class RefreshAddCurrencyListSignal : strange.extensions.signal.impl.Signal {}

	public class UpdateGameUISignal : strange.extensions.signal.impl.Signal {}
	/// <summary>
	/// Dispatches carry one bool, so listeners must take a single bool parameter.
	/// </summary>
	public class SocialIDLoginStatusChangedSignal : strange.extensions.signal.impl.Signal<bool> {}
	public class EventMapEntranceIconSignal : strange.extensions.signal.impl.Signal<bool> {}
	public class ActivityRefreshSignal : strange.extensions.signal.impl.Signal {}
	public class SocialIDFirstLogin : strange.extensions.signal.impl.Signal {}
	public class UpdateFightAvatarSignal : strange.extensions.signal.impl.Signal<int> {}

    //delayed action after [number] seconds
    public class DelayedExecutionSignal : strange.extensions.signal.impl.Signal<float, System.Action> { }

    public class PurchaseFinishedSignal : strange.extensions.signal.impl.Signal<string> { }
    public class BuyLivesSignal : strange.extensions.signal.impl.Signal<bool> { }
    public class BuyEnergySignal : strange.extensions.signal.impl.Signal<bool> { }
    public class BuyCoinSignal : strange.extensions.signal.impl.Signal<bool> { }
    /// <summary>
    /// Carries a bool followed by a list of ints, in that order.
    /// </summary>
    public class GetLuckyBonusSignal : strange.extensions.signal.impl.Signal<bool, System.Collections.Generic.IList<int>> { }
}
