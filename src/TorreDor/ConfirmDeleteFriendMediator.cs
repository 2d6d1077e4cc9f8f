/*
 * Mediates a confirm-delete-friend dialog. Each RefreshView plays the menu sound and reads the
 * description and profile image from the shared ICommonConfirm context. Confirm invokes the
 * context callback and then dispatches "!Confirm". Close nulls that callback and dispatches
 * "!Cancel".
 */
namespace TorreDor
{
	public class ConfirmDeleteFriendMediator : ManagedMediator<IConfirmDeleteFriendView>
	{
		[Inject] public ICommonConfirm commonConfirmContext { get; set; }
		
		[Inject] public ShowMessageSignal showMessage { get; set; }

		[Inject] public IImageCachingService imageCachingService { get; set; }
		
		protected override void WireUp()
		{
			view.OnClose += OnClose;
			view.OnConfirm += OnConfirm;
			showMessage.AddListener(OnShowMessage);
		}
		
		protected override void TearDown()
		{
			view.OnClose -= OnClose;
			view.OnConfirm -= OnConfirm;
			showMessage.RemoveListener(OnShowMessage);
		}

		public override void RefreshView()
		{
			audioService.Play(AudioId.MenuAppearance, true);
			view.descStr = commonConfirmContext.descLabel;
			view.icon = commonConfirmContext.profile;
			view.Refresh();
		}
		
		//display messages
		public void OnShowMessage(string btn_messge , string content)
		{
			commonConfirmContext.btnLabel = btn_messge;
			commonConfirmContext.descLabel = content;
			view.ShowMessage();
		}

		protected void OnClose()
		{
			// With the callback nulled, the null check in OnConfirm skips any later confirm
			// through the shared context until a new callback is set.
			commonConfirmContext.callback = null;

			managedViewEvent.Dispatch("!Cancel");
		}

		protected void OnConfirm()
		{
			if (commonConfirmContext.callback != null) {
				commonConfirmContext.callback();
			}   

			managedViewEvent.Dispatch("!Confirm");
		}
	}
}
