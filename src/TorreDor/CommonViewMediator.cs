/*
 * Drives a shared confirm/cancel modal from an injected ICommonConfirm context. OnShow copies the
 * context's labels, icons, count, state and close-button flag into the view, then calls the base
 * show. While the modal is open, ShowMessageSignal can rewrite the button text and description.
 * Closing and confirming both follow the same order: run the matching callback, dispatch a clip
 * refresh for the ShopDunkaResource state, reset the context, play the view's hide animation, then
 * send a "!Cancel" or "!Confirm" event. The context's isExist flag stays true until a delayed
 * main-thread task clears it.
 */
namespace TorreDor
{
    public class CommonViewMediator : ManagedMediator<ICommonView>
    {
        [Inject] public ICommonConfirm commonConfirmContext { get; set; }

        [Inject] public ShowMessageSignal showMessage { get; set; }

        [Inject] public RefreshClipSignal refreshClip { get; set; }

        protected override void WireUp()
        {
            // Every subscription made here is undone in TearDown, so any handler added to one
            // method must be added to the other.
            view.OnClose += OnClose;
            view.OnConfirm += OnConfirm;
            showMessage.AddListener(OnShowMessage);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Escape is handled like pressing close, so the cancel callback and the rest of the
            // close sequence run as well.
            OnClose();
        }

        protected override void TearDown()
        {
            view.OnClose -= OnClose;
            view.OnConfirm -= OnConfirm;
            showMessage.RemoveListener(OnShowMessage);
        }

        protected override void OnShow()
        {
            // Marks the shared context as in use; only the delayed task queued by OnClose or
            // OnConfirm sets it back to false.
            commonConfirmContext.isExist = true;
            audioService.Play(AudioId.MenuAppearance, true);
            view.confirmStr = commonConfirmContext.btnLabel;
            view.cancelStr = commonConfirmContext.cancleBtnLabel;
            view.descStr = commonConfirmContext.descLabel;
            view.titleStr = commonConfirmContext.titleLabel;
            view.iconStr = commonConfirmContext.icon;
            view.shopIconStr = commonConfirmContext.shopIcon;
            view.collectIconStr = commonConfirmContext.collectIconStr;
            view.num = commonConfirmContext.num;
            view.state = commonConfirmContext.state;
            view.SetCloseBtn(commonConfirmContext.showCloseBtn);
            view.imageTextureName = commonConfirmContext.imageTextureName;
            view.receiveAllMailIcons = commonConfirmContext.mailRewardIcons;
            base.OnShow();
        }

        public override void RefreshView()
        {
            view.Refresh();
        }
        
        //display messages
        public void OnShowMessage(string btn_messge, string content)
        {
            // The new text is stored on the shared context before the view's ShowMessage is
            // called; the view fields filled in OnShow are not reassigned here.
            commonConfirmContext.btnLabel = btn_messge;
            commonConfirmContext.descLabel = content;
            view.ShowMessage();
        }

        protected void OnClose()
        {
            // The cancel callback is read and invoked before Reset is called on the context.
            if (commonConfirmContext.cancleCallBack != null) {
                commonConfirmContext.cancleCallBack();
            }

            // view.state is the copy taken in OnShow, so this check does not read the context that
            // is about to be reset.
            if (view.state == ModalType.ShopDunkaResource) {
                refreshClip.Dispatch();
            }
            
            
            commonConfirmContext.Reset();

            
            // isExist is cleared on the main thread only after a 0.6 delay. Until then the context
            // still reports a modal, even though it has already been reset and the hide animation
            // has started.
            Loom.QueueOnMainThread(
                ()=>{
                    commonConfirmContext.isExist = false;
                },
                0.6f
            );

            view.TriggerAnimation("Hide");
            managedViewEvent.Dispatch("!Cancel");
        }

        protected void OnConfirm()
        {
            // Mirrors OnClose, except that the confirm callback runs and "!Confirm" is dispatched.
            if (commonConfirmContext.callback != null) {
                commonConfirmContext.callback();
            }

            if (view.state == ModalType.ShopDunkaResource) {
                refreshClip.Dispatch();
            }
            
            commonConfirmContext.Reset();

            Loom.QueueOnMainThread(
                ()=>{
                    commonConfirmContext.isExist = false;
                },
                0.6f
            );
            
            view.TriggerAnimation("Hide");
            managedViewEvent.Dispatch("!Confirm");
        }
    }
}
