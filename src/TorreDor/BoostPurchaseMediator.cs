/*
 * Runs the popup for buying an in-level boost. RefreshView fills texts, prices and the discount
 * badge from boostPurchase, and hides the boost's discount marker on the game button. The close
 * path and the purchase path both return to the game and show that marker again. Buying stores a
 * completion handler and then dispatches buyBoost. WireUp and TearDown must stay paired.
 */
using Alsanor.Foundation.Json;
using static TorreDor.UIFlow;

namespace TorreDor
{
    public class BoostPurchaseMediator : ManagedMediator<IBoostPurchaseView>
    {
        private BoostData _boost;

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IBoostPurchase boostPurchase { get; set; }

        [Inject]
        public BuyBoostsSignal buyBoost { get; set; }

        [Inject]
        public ResumeGameSafelySignal resumeGameSafely { get; set; }

        [Inject]
        public DelayedExecutionSignal delayedExecution { get; set; }

        [Inject]
        public UpdateBoostsUISignal updateBoostsUI { get; set; }

        [Inject]
        public ShowBoostBubbleSignal showBoostBubble { get; set; }

        [Inject]
        public ShowBoostButtonDiscountSignal showBoostDiscount { get; set; }

        [Inject]
        public IBuyBoostsEnvironment buyBoostsEnvironment { get; set; }

        [Inject]
        public UpdateAppUISignal updateAppUI { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        protected override void WireUp()
        {
            updateAppUI.AddListener(SyncCoinCurrency);

            view.onClose += OnClose;
            view.onPurchase += OnPurchase;
            view.onAddCurrency += OnAddCurrency;
        }

        protected override void TearDown()
        {
            updateAppUI.RemoveListener(SyncCoinCurrency);

            view.onClose -= OnClose;
            view.onPurchase -= OnPurchase;
            view.onAddCurrency -= OnAddCurrency;
        }

        public override void RefreshView()
        {
            BoostType type = boostPurchase.type;
            // Interpolating the enum uses its name, so a type named X reads the keys
            // boosts_description_X and boosts_buy_title_X.
            view.captionText = localizationService.GetText($"boosts_description_{type}");
            view.titleText = localizationService.GetText($"boosts_buy_title_{type}");
            // Subtracting one maps a type value of 1 to icon index 0.
            view.infoIconIndex = (int) type - 1;
            view.SetPos(boostPurchase.x, boostPurchase.y);
            view.iconName = boostPurchase.skill.icon;
            // The localized detail is written back onto the shared skill object before it is
            // shown.
            boostPurchase.skill.detail = localizationService.GetText(boostPurchase.skill.detailKey);
            view.itemDescr = boostPurchase.skill.detail;
            view.itemName = localizationService.GetText(boostPurchase.skill.name);
            view.price1 = boostPurchase.skill.cost_1.ToString();
            // The badge shows only when the skill is flagged as discounted and its rate is
            // positive. A rate of 20 becomes the text "20%OFF".
            view.showDiscount = boostPurchase.skill.IsDiscount &&
                                boostPurchase.skill.discount_rate > 0;
            view.discountRate = boostPurchase.skill.discount_rate + "%OFF";
            view.price3 = boostPurchase.skill.cost_3.ToString();

            UpdateTimer(0f);

            // This dispatch passes false on open. OnClose and the purchase handler dispatch true
            // for the same skill id.
            showBoostDiscount.Dispatch(false, boostPurchase.skill.id);
        }

        private void SyncCoinCurrency()
        {
        }

        /*
         * BUY
         */
        private void OnAddCurrency()
        {
            TrackPayment.currentReason = "level_boosts";

            // Clearing the handler stops an earlier completion handler from running for this
            // currency purchase.
            buyCurrencyEnvironment.completeHandler = null;

            managedViewEvent.Dispatch("!AddCurrency");
        }

        private void OnClose()
        {
            // Resuming goes through delayedExecution with 0.2, while the popup is sent back to the
            // game at once.
            delayedExecution.Dispatch(0.2f, resumeGameSafely.Dispatch);
            managedViewEvent.Dispatch("!BackToGame");
            showBoostDiscount.Dispatch(true, boostPurchase.skill.id);
        }

        private void OnPurchase(int num)
        {
            // The signal, type and skill are copied into locals, so the handler uses the values
            // from the moment of purchase.
            ShowBoostBubbleSignal showBoostBubble_ = showBoostBubble;
            BoostType type_ = boostPurchase.type;
            ISkill skill = boostPurchase.skill;
            // The handler is assigned before buyBoost is dispatched, so it is already in place
            // when the buy completes.
            buyBoostsEnvironment.completeHandler = delegate() {
                updateBoostsUI.Dispatch(type_);
                managedViewEvent.Dispatch("!BackToGame");
                delayedExecution.Dispatch(0.2f, delegate() {
                    showBoostBubble_.Dispatch(true, type_, skill);
                });
                showBoostDiscount.Dispatch(true, boostPurchase.skill.id);
            };

            buyBoost.Dispatch(num, true);
        }

        private void UpdateTimer(float delta = 0f)
        {
            if (_viewState != ViewState.VIEW_VISIBLE)
            {
                return;
            }
        }
    }
}
