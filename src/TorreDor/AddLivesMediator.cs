/*
 * Runs the add-lives popup. It shows localized texts, the refill price and a countdown to the next
 * life, refreshing them about every 0.2 seconds while shown. OnShow enables buying only below
 * settings.maxLives and points the shared currency-shop completeHandler back to this popup. Buying
 * is handed to BuyLivesSignal. Asking friends requires the white-list check and a Facebook login;
 * otherwise a notice popup is shown.
 */
using System;
using Alsanor.Foundation.Json;
using UnityEngine;
using Alsanor.ThreadSafe;

namespace TorreDor
{
    public class AddLivesMediator : ManagedMediator<IAddLivesView>
    {
        private const float UPDATE_INTERVAL = 0.2f;
        private float _timeElapse;
        /// <summary>
        /// Set in OnShow and cleared in OnHide; OnUpdate refreshes only while it is true.
        /// </summary>
        private bool _isVisible;

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPricing pricing { get; set; }

        [Inject]
        public IFacebookService facebook { get; set; }

        [Inject]
        public UpdateAppUISignal updateAppUI { get; set; }

        [Inject]
        public ITickService tickService { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject]
        public BuyLivesSignal buyLives { get; set; }

        [Inject]
        public IMFS mfs { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        /// <summary>
        /// Each subscription here is removed in TearDown.
        /// </summary>
        protected override void WireUp()
        {
            updateAppUI.AddListener(Refresh);
            tickService.onFrameUpdate += OnUpdate;
            view.onCancel += Cancel;
            view.onBuyLives += BuyLives;
            view.onAskFriends += AskFriends;
        }
   

        protected override void TearDown()
        {
            updateAppUI.RemoveListener(Refresh);
            tickService.onFrameUpdate -= OnUpdate;
            view.onCancel -= Cancel;
            view.onBuyLives -= BuyLives;
            view.onAskFriends -= AskFriends;
        }

        protected override void OnShow()
        {
            _isVisible = true;
            view.buyLivesEnabled = user.lives < settings.maxLives;
            Refresh();
            var listener = managedViewEvent;
            // Each show replaces the shared completeHandler, so a completed currency purchase
            // dispatches AddLives for as long as this handler is the latest one set.
            buyCurrencyEnvironment.completeHandler = (result) =>
            {
                listener.Dispatch(PopupActionEvent.AddLives);
            };
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            _isVisible = false;
        }

        void OnUpdate(float deltaTime)
        {
            if (_isVisible)
            {
                _timeElapse += deltaTime;

                // Strict > with 0.2 means at 60 fps the refresh runs on the 13th frame, and the
                // accumulator then restarts from 0.
                if (_timeElapse > UPDATE_INTERVAL)
                {
                    Refresh();
                    view.Refresh();
                    _timeElapse = 0;
                }
            }
        }

        void Refresh()
        {
            view.titleText = localizationService.GetText("ui_addlives_title");
            view.buyLivesText = localizationService.GetText("ui_addlives_buylives_text");
            view.buttonBuyLivesText = localizationService.GetText("button_buylives");
            view.askFriendsText = localizationService.GetText("ui_addlives_askfriends_text");
            view.buttonAskFriendsText = localizationService.GetText("button_aksfriends_lives");
            view.nextLifeInText = localizationService.GetText("ui_addlives_next_life_in_text");
            view.refillLivesPriceText = pricing.refillLivesPrice.ToString();
            // The countdown uses only the Minutes and Seconds parts; 125 seconds shows as 2:05,
            // with a zero padding single-digit seconds. Full lives, or a target time already
            // passed, show the lives-full text instead.
            var timeSpan = TimeSpan.FromSeconds(user.nextLiveAt - Alsanor.ThreadSafe.Time.EpochTime());
            if (user.lives < settings.maxLives && timeSpan.TotalSeconds > 0)
                view.nextLifeTimeText = timeSpan.Minutes + ":" + (timeSpan.Seconds < 10 ? "0" : "") + timeSpan.Seconds;
            else
                view.nextLifeTimeText = localizationService.GetText("ui_apphud_lives_full");
            view.Refresh();
        }

        void Cancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(_screenId + PopupActionEvent.Cancel);
        }

        void BuyLives()
        {
            audioService.Play(AudioId.NeutralButton);
            buyLives.Dispatch(true);
        }

        void AskFriends()
        {
            // Players outside settings.IsInWhiteList get a Facebook-unavailable notice. Players on
            // the list who are not logged in get a login notice whose callback does nothing.
            if (settings.IsInWhiteList())
            {
                audioService.Play(AudioId.NeutralButton);
                if (facebook.state == FacebookState.LoggedIn)
                {
                    mfs.type = "ask_for_life";
                    mfs.includeUsersPlayingGame = true;
                    managedViewEvent.Dispatch(_screenId + PopupActionEvent.AskFriends);
                }
                else
                {
                    commonConfirmContext.descLabel = localizationService.GetText("fb_login_notice");
                    commonConfirmContext.icon = "common_icon_error";
                    commonConfirmContext.state = 7;
                    commonConfirmContext.callback = () =>
                    {
                        return;
                    };
                    managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
                }
            }
            else
            {
                commonConfirmContext.descLabel = localizationService.GetText("common_tips_facebook_unavaliable");
                commonConfirmContext.state = 5;
                managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
            }
        }
    }
}
