/*
 * Drives the companion prefill panel. On registration it pushes the configured prefill percentage
 * and localized texts into the view. It then keeps the panel in sync whenever the Facebook login
 * state changes, request data updates or the view is shown. Each refresh decides which content
 * block is visible and, when the locked-in block is active, refills the helper slots from the
 * per-level helper list. Every subscription made in OnRegister is removed in OnRemove.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class CompanionPrefillMediator : Mediator<ICompanionPrefillView>
    {
        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IFacebookService facebook { get; set; }

        [Inject]
        public IImageCachingService imageCachingService { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }
        
        [Inject]
        public IMFS mfs { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public ITutorialList tutorialList { get; set; }
        
        [Inject]
        public ILocalizationService localizationService { get; set; }

        bool showFakeFriend;

        public override void OnRegister()
        {
            // The fake friend is shown only for this one precharge feature status, and while shown
            // it takes up helper slot 0.
            showFakeFriend = settings.prechargeFeature == PrechargeFeatureStatusId.PrefilledWithAFriend;

            view.prefillPercentage = settings.levelPrecharge;

            view.notAvailableText = localizationService.GetText("ui_precharge_not_available");
            view.availableText = localizationService.GetText("ui_prefill_ask_friends");

            facebook.onLogin += OnFacebookStateChanged;
            facebook.onLogout += OnFacebookStateChanged;
            facebook.requestService.onRequestsUpdate += UpdateView;

            view.onShow += UpdateView;
            view.onAskFriend += AskFriends;

            // Called once right after subscribing, so the panel reflects the current login state
            // without waiting for an event.
            OnFacebookStateChanged();
        }

        public override void OnRemove()
        {
            facebook.onLogin -= OnFacebookStateChanged;
            facebook.onLogout -= OnFacebookStateChanged;
            facebook.requestService.onRequestsUpdate -= UpdateView;

            view.onShow -= UpdateView;
            view.onAskFriend -= AskFriends;
        }

        void AskFriends()
        {
            mfs.type = "ask_for_companion_precharge";
            mfs.includeUsersPlayingGame = true;
            mfs.parameters = new Dictionary<string, object>() { { "level", levelList.currentLevelIndex } };
            // The same per-level list that UpdateView shows as helpers is passed here as the users
            // to ignore.
            mfs.ignoreUsers = facebook.companionPrechargeService.GetHelperForLevel(levelList.currentLevelIndex);
            managedViewEvent.Dispatch("!AskFriends");
        }

        void RefreshContentVisibilty()
        {
            var tutorial = tutorialList.GetTutorial(levelList.level.name);
            // Precharge counts as available for this level only when its tutorial has no steps.
            view.RefreshContentVisbility(facebook.state == FacebookState.LoggedIn, !tutorial.hasSteps);
        }

        void OnFacebookStateChanged()
        {
            if (view.FacebookStatusChanged(facebook.state))
            {
                Mediate(view.subView);
            }
            UpdateView();
        }

        void UpdateView()
        {
            RefreshContentVisibilty();
            // Helper slots are filled only when the locked-in block is active, which needs a login
            // and an available precharge.
            if (view.lockedInContent.activeInHierarchy)
            {
                view.ResetHelpers();
                var helper = facebook.companionPrechargeService.GetHelperForLevel(levelList.currentLevelIndex);

                var fakeFriendCount = 0;
                if (showFakeFriend)
                {
                    fakeFriendCount = 1;
                }
                NGUITools.SetActive(view.fakeFriend.gameObject, showFakeFriend);
                
                // With the fake friend shown, real helpers move up by one slot: two helpers go to
                // slots 1 and 2, and slot 0 stays as ResetHelpers left it.
                if (helper.Count > 0)
                {
                    for (int i = 0; i < helper.Count; i++)
                    {
                        view.AddHelper(i + fakeFriendCount, imageCachingService.GetImage(helper[i].imageId));
                    }
                }
            }
        }
    }
}
