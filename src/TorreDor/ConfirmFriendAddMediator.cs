/*
 * Mediates a confirm-friend-add dialog that reads its description and icon from the shared
 * ICommonConfirm context on each RefreshView. Unlike the other confirm mediators, closing leaves
 * the context callback untouched.
 */
namespace TorreDor
{
	public class ConfirmFriendAddMediator : ManagedMediator<IConfirmFriendAddView>
	{
		[Inject] public ICommonConfirm commonConfirmContext { get; set; }
		
		[Inject] public ShowMessageSignal showMessage { get; set; }
		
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
			view.icon = commonConfirmContext.icon;
			view.Refresh();
		}
		
		//display messages
		public void OnShowMessage(string btn_messge , string content)
		{
			commonConfirmContext.descLabel = content;
			view.ShowMessage();
		}

		protected void OnClose()
		{
			managedViewEvent.Dispatch("!Cancel");
		}

		protected void OnConfirm()
		{
			// The "!Confirm" event is dispatched before the callback is invoked, the reverse of
			// the order in the other confirm mediators.
			managedViewEvent.Dispatch("!Confirm");
			
			if (commonConfirmContext.callback != null) {
				commonConfirmContext.callback();
			}
		}
	}
}
