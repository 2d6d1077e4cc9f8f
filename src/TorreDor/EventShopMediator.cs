/*
 * Mediates the event shop: lists the current event's items, shows the event currency, and buys
 * an item with event currency through the reward helper.
 */
namespace TorreDor
{
    public class EventShopMediator : ManagedMediator<IEventShopView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public IEventShopItemList eventShopList { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        protected override void WireUp()
        {
            view.onSelect += OnSelect;
            view.onCancel += OnCancel;
            view.onClickTis += OnClickTips;
        }

        protected override void TearDown()
        {
            view.onSelect -= OnSelect;
            view.onCancel -= OnCancel;
            view.onClickTis -= OnClickTips;
        }

        public override void RefreshView()
        {
            int eventId = activity.eventShopEventID;
            view.currencyNum = user.eventShopData.GetEventCurrency(eventId).ToString();
            view.tips = localizationService.GetText(activity.eventShopTipsKey);
            var items = eventShopList.GetItemsByEventID(eventId, activity.eventShopEventnum);
            view.RefreshItems(items);
            if (items != null && items.Count > 0)
            {
                view.RefreshCurrencyIcons(items[0].currencyIcon);
            }
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }

        void OnSelect(int id)
        {
            audioService.Play(AudioId.NeutralButton);
            var item = eventShopList.GetItemByID(id);
            if (user.eventShopData.GetEventCurrency(item.eventID) < item.price)
            {
                commonConfirmContext.Reset();
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch(PopupActionEvent.ShowCommonView);
                return;
            }
            rewardHelper.AddReward(id);
            RefreshView();
        }

        void OnClickTips(EventShopItemView itemView)
        {
            var arg = new EventShopItemTipsArg();
            arg.itemView = itemView;
            this.InvokeEvent(arg);
        }
    }
}
