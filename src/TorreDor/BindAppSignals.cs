/*
 * Registers the app-context signal types as singletons in this context's injection binder, so
 * every class that injects, for example, PurchaseFinishedSignal gets the same object, and a
 * dispatch from one class reaches listeners added by another.
 */
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace TorreDor
{
	public class BindAppSignals : Command
	{
		public override void Execute()
		{
			BindSignal<RefreshAddCurrencyListSignal>();

			BindSignal<UpdateAppUISignal>();
			BindSignal<CommonSignal>();

			BindSignal<ExecuteGMCommandSignal>();

			BindSignal<GoToBackgroundSignal>();

			BindSignal<PurchaseFinishedSignal>();
			BindSignal<LuckyBonusResultSignal>();

			BindSignal<ResumeMypageDragSignal>();
			BindSignal<ShowMypageRecipeAniSignal>();

			BindSignal<UpdateInviteFriendDataSignal>();

			BindSignal<UpdateMailSignal>();

			BindSignal<SaveLevelSettingsSignal>();

			BindSignal<RefreshClipSignal>();

			BindSignal<UpdateEventShopCurrency>();

			BindSignal<GetNewAvatarSignal>();
			BindSignal<UpdateAvatarProfileSignal>();

			BindSignal<RefreshGachaTipSignal>();

			BindSignal<ServerCommunicationErrorSignal>();
			BindSignal<ServerCommunicationSignal>();

			BindSignal<PlayStorySignal>();

			BindSignal<SocialIDLoginStatusChangedSignal>();
			BindSignal<SocialIDFirstLogin>();
			BindSignal<UpdateFightAvatarSignal>();

			BindSignal<UnlockLevelSignal>();
			BindSignal<ShowWaitNetworkSignal>();
			BindSignal<EventMapEntranceIconSignal>();
			BindSignal<ActivityRefreshSignal>();
		}

		/// <summary>
		/// Unlike the cross-context variant, this binding has no CrossContext call, so the signal
		/// is not shared with other contexts.
		/// </summary>
		private IInjectionBinding BindSignal<T>()
		{
			return injectionBinder.Bind<T>().ToSingleton();
		}
	}
}
