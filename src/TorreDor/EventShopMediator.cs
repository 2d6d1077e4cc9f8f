/*
 * Mediates the event shop: lists the current event's items (preparing, open or sold out), shows
 * the event currency, and buys an item with event currency through the reward helper.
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
            foreach (var item in items)
            {
                RefreshItem(item);
            }
            view.RefreshItems(items);
            if (items != null && items.Count > 0)
            {
                view.RefreshCurrencyIcons(items[0].currencyIcon);
            }
        }

        /// <summary>
        /// An item is preparing until its open date, sold out once bought as often as it may be
        /// (a repeat count of 0 has no limit), else open; the bought count is kept under the
        /// item's reward id, as the reward helper records it.
        /// </summary>
        void RefreshItem(IEventShopItem item)
        {
            item.name = localizationService.GetText(item.nameKey);
            item.desc = localizationService.GetText(item.descKkey);
            item.times = user.eventShopData.GetShopItemNum(item.eventID, item.rewardID);
            item.showLeftTimes = (item.buyTimes - item.times).ToString();
            if (item.openDate > System.DateTime.Now)
            {
                item.shopItemState = (int)EventShopItem.Shop_Item_State.Preparing;
            }
            else if (item.buyTimes > 0 && item.times >= item.buyTimes)
            {
                item.shopItemState = (int)EventShopItem.Shop_Item_State.SoldOut;
            }
            else
            {
                item.shopItemState = (int)EventShopItem.Shop_Item_State.Open;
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
