/*
 * Connects the social-network picker view to the game. It subscribes to the view's two events in
 * WireUp and removes them in TearDown, so handlers run only while the view is wired. A choice
 * string from the view is matched against fixed network names and opens the matching URL from
 * settings. A cancel is forwarded as a "!Cancel" view event.
 */
using GAF;
using Alsanor.Foundation.Json;
using UnityEngine;
using Pitaya.Services;
namespace TorreDor
{
    public class SNSSelectMediator : ManagedMediator<ISNSSelectView>
    {
        public SNSSelectMediator ()
            : base()
        {
        }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public UpdateInviteFriendDataSignal updateInviteData{ get; set; }

         [Inject]
        public ISettings settings { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onSNSSelect += OnSNSSelect;
        }

        protected override void TearDown()
        {
            // Each += in WireUp has a matching -= here; dropping one would leave the mediator
            // subscribed after teardown.
            view.onCancel -= OnCancel;
            view.onSNSSelect -= OnSNSSelect;
        }

        public override void RefreshView()
        {
            view.Refresh();
            this.audioService.Play(AudioId.MenuAppearance, true);
        }

        private void OnSNSSelect(string select){
            // Null or empty choices are ignored before any comparison.
            if(string.IsNullOrEmpty(select)){
                return;
            }
            // Names are compared exactly and case-sensitively, so "Twitter" opens
            // settings.twitterURL, while "twitter" or any unlisted name does nothing.
            if(select == "Facebook"){
                Application.OpenURL(settings.facebookURL);
            }else if(select == "Twitter"){
                Application.OpenURL(settings.twitterURL);
            }else if(select == "Line"){
               Application.OpenURL(settings.lineURL);
            }
        }

        private void ShowTip(string msg, bool close_self = false)
        {
            // Fills the shared confirm context as a plain message with num 0, then requests the
            // common view through the event bus, so the context must be set before the dispatch.
            this.commonConfirmContext.descLabel = this.localizationService.GetText(msg);
            this.commonConfirmContext.num = 0;
            this.commonConfirmContext.state = CommonConfirmState.MSG;
            if (close_self)
            {
                // With close_self, the confirm callback queues OnCancel on the main thread through
                // Loom with 0.6, so dismissing the tip also dispatches the cancel event.
                this.commonConfirmContext.callback = delegate
                {
                    Loom.QueueOnMainThread(this.OnCancel, 0.6f);
                };
            }
            else
            {
                // An empty callback replaces any callback left in the shared context by an earlier
                // caller.
                this.commonConfirmContext.callback = delegate
                {
                };
            }
            this.managedViewEvent.Dispatch("!ShowCommonView");
        }

        private void OnCancel()
        {
            this.managedViewEvent.Dispatch("!Cancel");
        }
        
    }
}
