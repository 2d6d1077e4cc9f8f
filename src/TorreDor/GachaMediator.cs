/*
 * Runs the gacha screen by answering view events. Each draw picks an item from a pool, records it
 * in the user's gacha data, reconciles the coin, ticket and diamond balances against the values
 * the view holds, and sends the result, score changes and avatar back to the view. RefreshView
 * chooses the pool and loads prices and balances whenever the screen is shown, then
 * CheckGachaProgress decides whether to offer a credit exchange, continue a diamond streak or
 * reset the view state. The draw handlers first set the shared isNewItem, isNewAvatar and avatarID
 * fields, so the helpers they call next read the current result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TorreDor
{
    public class GachaMediator : ManagedMediator<IGachaView>
    {
        private const string UI_EVENT_SHOW_GACHA = "!ShowGacha";
        /// <summary>
        /// Set in RefreshView from whether the current pool still has items the user lacks; the
        /// coin discount and the activity banner depend on it.
        /// </summary>
        private bool hasNew = true;
        /// <summary>
        /// Set by each draw or exchange handler before ShowGachaEnd, RefreshScorePanel and
        /// CheckGachaProgress read it, and reset to false when the screen refreshes.
        /// </summary>
        private bool isNewAvatar;
        private bool isNewItem;
        /// <summary>
        /// Avatar of the most recently drawn item; OnRefreshAvatar and RefreshScorePanel look up
        /// character data by this value, so it must be assigned before they run.
        /// </summary>
        private int avatarID = 0;
        /// <summary>
        /// Counts diamond draws in the current streak. CheckGachaProgress triggers another draw
        /// while it is between 1 and 4 and resets it to 0 otherwise.
        /// </summary>
        private int diamondGachaCount = 0;

        [Inject] public IUser user { get; set; }
        [Inject] public IAvatarItemDic avatarItemDic { get; set; }
        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject] public IGachaItemDic gachaItemDic { get; set; }
        [Inject] public UpdateGachaDataSignal updateGachaData { get; set; }
        [Inject] public SaveUserSignal saveUserdata { get; set; }

        [Inject] public ICharacterInfoList characterInfoList { get; set; }
        [Inject] public UpdateAppUISignal updateAppUI { get; set; }
        [Inject] public IAvatarAnimationList animationList { get; set; }
        [Inject] public ILocalizationService localizationService { get; set; }
        [Inject] public Pitaya.Services.IPitayaService pitaya { get; set; }
        [Inject] public ICommonConfirm commonConfirmContext { get; set; }

        [Inject] public MissionDoneSignal missionDone { get; set; }
        [Inject] public IAvatarAnimationList avatarAnimationList { get; set; }
        [Inject] public IBuyCoinEnvironment buyCoinEnvironment { get; set; }

        [Inject] public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public GetNewAvatarSignal getNewAvatarSignal { get; set; }
        [Inject] public TrackGachaSignal trackGachaSignal { get; set; }
        [Inject] public ITrackingService trackingService { get; set; }
        [Inject] public CommonTutorialSignal commonTutorialSignal { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }
        [Inject] public IThemeLevelList themeLevelList { get; set; }
        [Inject] public RefreshGachaTipSignal refreshGachaTipSignal { get; set; }
        [Inject] public IAvatarAnimationList avatarAnimations { get; set; }
        [Inject] public IUIState uiState { get; set; }

        [Inject] public IPricing pricing { get; set; }

        [Inject] public IActivityConfig activity { get; set; }

        [Inject] public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }

        [Inject] public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }

        [Inject] public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

        /// <summary>
        /// Every view event handler attached here is detached in TearDown, and the updateAppUI
        /// listener is paired the same way, so the mediator holds no handlers after teardown.
        /// </summary>
        protected override void WireUp()
        {
            view.onGachaDone += OnGachaDone;
            view.onCancel += OnCancel;
            view.onCoinShop += OnCoinShop;
            view.onDiamondShop += OnDiamondShop;
            view.onCreditExchange += OnCreditExchange;
            view.onClickItemTip += OnClickItemTip;
            view.checkHasNewItem += CheckHasNewItem;
            view.outOfTicket += OutOfTicket;
            view.onRefreshAvatar += OnRefreshAvatar;
            view.onRefreshScoreUp += OnRefreshScoreUp;
            view.onCheckCreditExchange += OnCheckCreditExchange;
            view.audioService = audioService;
            view.onGachaSpecialDone += OnGachaSpecialDone;
            view.onShowGachaTicketList += OnShowGachaTicketList;
            view.onSetAnnouncementPanel += OnSetAnnouncementPanel;

            updateAppUI.AddListener(RefreshCoin);
        }

        

        protected override void TearDown()
        {
            view.onGachaDone -= OnGachaDone;
            view.onCancel -= OnCancel;
            view.onDiamondShop -= OnDiamondShop;
            view.onCoinShop -= OnCoinShop;
            view.onCreditExchange -= OnCreditExchange;
            view.onClickItemTip -= OnClickItemTip;
            view.checkHasNewItem -= CheckHasNewItem;
            view.outOfTicket -= OutOfTicket;
            view.onRefreshAvatar -= OnRefreshAvatar;
            view.onRefreshScoreUp -= OnRefreshScoreUp;
            view.onCheckCreditExchange -= OnCheckCreditExchange;
            view.onGachaSpecialDone -= OnGachaSpecialDone;
            view.onShowGachaTicketList -= OnShowGachaTicketList;
            view.onSetAnnouncementPanel -= OnSetAnnouncementPanel;
            updateAppUI.RemoveListener(RefreshCoin);
        }

        /// <summary>
        /// Builds the ticket list: the ordinary ticket count first, under id 0, then one entry per
        /// special pool whose count is above zero. The dictionary key serves as the entry id and as
        /// the suffix of its name and text keys; pools with a zero count are skipped.
        /// </summary>
        public void OnShowGachaTicketList()
        {
            string ticketName = "";
            string ticketDes = "";
            string ticketNum = "";
            int id = 0;

            if (view.ticket > 0)
            {
                ticketName = "special_ticket_0";
                ticketDes = localizationService.GetText("gacha_ticket_0");
                ticketNum = localizationService.GetText("gacha_ticket_count", view.ticket);
                id = 0;
                view.AddGachaTicket(ticketName, ticketDes, ticketNum, id);
            }

            Dictionary<int, int> ticketDic = user.gachaData.specialGachaDic;
            foreach (int key in ticketDic.Keys)
            {
                if (ticketDic[key] > 0)
                {
                    ticketName = "special_ticket_" + key;
                    ticketDes = localizationService.GetText("gacha_ticket_" + key);
                    ticketNum = localizationService.GetText("gacha_ticket_count", ticketDic[key]);
                    id = key;
                    view.AddGachaTicket(ticketName, ticketDes, ticketNum, id);
                }
            }

            // Runs once after all entries are added, so the scroll view is laid out a single time
            // with the full list.
            view.UpdateTicketScrollView();
        }


        /// <summary>
        /// The hide animation runs first, and its callback destroys the GAF objects and hides the
        /// view once it finishes. The base hide and the unused-asset unload run right away, without
        /// waiting for the animation.
        /// </summary>
        protected override void OnHide()
        {
            _managedView.TriggerAnimation("Hide", false, () =>
            {
                view.DestroyAllGAF();
                _managedView.Hide(null);
            });

            worldMapDragSignal.Dispatch();

            base.OnHide();
            Resources.UnloadUnusedAssets();
        }



        /// <summary>
        /// Returns true when avatarID is not among the avatars the user already owns. Owned avatars
        /// are derived from both the item-based avatar IDs and the collected minis, so an avatar
        /// reached through either source counts as owned.
        /// </summary>
        private bool IsGachaNewAvatar(int avatarID)
        {
            List<int> itemIDs = user.avatarData.GetAllAvatarIDByItem();
            List<int> miniIDs = user.miniLevelData.GetAllMini();
            var ownedAvatarIDs = characterInfoList.GetAllAvatarID(itemIDs, miniIDs);
            bool isNewAvatar = false;
            if (!ownedAvatarIDs.Contains(avatarID))
            {
                isNewAvatar = true;
            }

            return isNewAvatar;
        }

        /// <summary>
        /// Runs a draw from the selected special ticket's pool. The item is rolled with a random
        /// percent, recorded, and then processed like a normal draw: new-avatar bookkeeping, score
        /// before and after, credit gain, balance reconciliation, and one special ticket removed.
        /// </summary>
        public void OnGachaSpecialDone(int id)
        {
            int itemID = 0;
            itemID = gachaItemDic.GetGachItemByPercent(view.currentSpecialTicket, gachaItemDic.GetRandomPercent()).item_id;
            // Checked before AddGachaItemOfPool records the item, so the flag reflects what the
            // user owned before this draw.
            isNewItem = user.gachaData.IsNewItem(itemID);
            user.gachaData.AddGachaItemOfPool(view.currentSpecialTicket, itemID);
            var avatarItem = avatarItemDic.GetAvatarItemByID(itemID);
            avatarItem.item_des = localizationService.GetText(avatarItem.item_des_key);
            avatarID = avatarItem.GetAvatarID();

            isNewAvatar = IsGachaNewAvatar(avatarID);
            // The two CaculateScoreUp calls bracket updateGachaData.Dispatch, so oldScoreLevel is
            // filled from avatar data as it stood before that signal and newScoreLevel from the
            // data after it; the view compares the two lists.
            CaculateScoreUp(avatarID, view.oldScoreLevel);

            OnRefreshAvatar("idle");

            if (isNewAvatar)
            {
                getNewAvatarSignal.Dispatch(avatarID);
                // Integer division followed by multiplication rounds the ID down to a multiple of
                // CHARACTER_NUM_LIMIT. If the limit were 1000, avatar 12003 would give 12000. The
                // Contains check keeps each rounded ID in the list once.
                int newCharacterID = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT;
                newCharacterID *= CharacterConstants.CHARACTER_NUM_LIMIT;
                if (!uiState.avatarState.getNewAvatarID.Contains(newCharacterID))
                {
                    uiState.avatarState.getNewAvatarID.Add(newCharacterID);
                }
            }

            var avatarName = localizationService.GetText("gacha_get_new", localizationService.GetText(avatarItem.item_name));
            updateGachaData.Dispatch();
            CaculateScoreUp(avatarID, view.newScoreLevel);

            int oldGachaCredit = user.gachaData.gachaCredit;
            int deltaCredit = 0;

            if (isNewItem)
            {
                deltaCredit = 0;
                uiState.gachaState.newItemID = avatarItem.id;
            }
            else
            {
                // A duplicate adds 20 credit and a new item adds none. With activity.creditUp the
                // value is scaled by 1.5 and truncated, so 20 becomes 30.
                deltaCredit = 20;
            }

            if (activity.creditUp)
            {
                deltaCredit = (int)(deltaCredit * 1.5f);
            }

            int currentCoin = view.coin;
            int currentTicket = view.ticket;
            int currentCurrency = view.diamond;

            // The view already shows the cost deducted, so a stored balance larger than the view
            // value means the difference is still to be charged. For example, stored 5000 and
            // shown 4000 passes -1000 to HandleCoin, and the result is synced under "Gacha".
            if (user.coin > currentCoin)
            {
                pitaya.syncEcnomicLaw(user.HandleCoin(0, currentCoin - user.coin), "Gacha");
            }

            if (user.gachaData.gachaTicket > currentTicket)
            {
                // Tickets are copied straight from the view value and clamped so they never go
                // below zero.
                user.gachaData.gachaTicket = currentTicket > 0 ? currentTicket : 0;
            }

            if (user.currency > currentCurrency)
            {
                // The diamond charge is the full gap between the stored currency and the view
                // value; that same amount is reported to the pay mission.
                var delta = user.currency - currentCurrency;
                pitaya.syncEcnomicLaw(user.HandleCurrency(-delta, false, "DiamondGacha", 1L), "DiamondGacha");

                payCheckMissionDone.Dispatch(new MissionVO(3, 0, delta));
            }

            user.gachaData.RemoveSpeicialTicke(view.currentSpecialTicket, 1);

            updateAppUI.Dispatch();
            if (isNewItem)
            {
                user.myPageData.newItem = itemID;
            }

            // The view receives the credit total before this draw plus the delta, so it can
            // animate from the old value, and only after that does the stored credit grow.
            view.progressDelta = deltaCredit;
            view.progressTotal = oldGachaCredit;
            user.gachaData.gachaCredit += deltaCredit;

            ShowGachaEnd(avatarItem, avatarName, false);
            RefreshScorePanel();
            missionDone.Dispatch(new MissionVO(9, 0, 1));

            saveUserdata.Dispatch(false);

            RefreshSpecialTicket();
            RefreshCoinDiamond();
        }

        /// <summary>
        /// Handles coin, ticket and diamond draws. The very first draw (no gacha data yet) takes
        /// the pool's fixed first item instead of a random roll, and it marks isFirstGacha so the
        /// tutorial is closed when the result dialog finishes.
        /// </summary>
        public void OnGachaDone(bool isCoinGacha, bool isDiamondGacha)
        {
            int itemID = 0;
            bool isFirstGacha = false;
            if (isCoinGacha)
            {
                if (!user.gachaData.hasGachaData)
                {
                    isFirstGacha = true;
                    itemID = gachaItemDic.GetFirstGachItem(user.gachaData.currentGachaPoolID).item_id;
                }
                else if (view.isCurrencyGacha)
                {
                    itemID = gachaItemDic.GetGachItemByPercent(user.gachaData.currentGachaPoolID, gachaItemDic.GetRandomPercent()).item_id;
                }
                else
                {
                    itemID = gachaItemDic.GetGachItemByPercent(user.gachaData.currentGachaPoolID, gachaItemDic.GetRandomPercent()).item_id;
                }
            }
            else
            {
                if (!isDiamondGacha)
                {

                    if (!user.gachaData.hasGachaData)
                    {
                        isFirstGacha = true;
                        // Ticket draws use the dedicated ticket pool from settings. When that pool
                        // yields no item, the draw falls back to the current pool, both for the
                        // first item and for random rolls.
                        IGachaItem firstTicketItem = gachaItemDic.GetFirstGachItem(settings.gacha_pool_ticket);
                        if (firstTicketItem == null)
                        {
                            itemID = gachaItemDic.GetFirstGachItem(user.gachaData.currentGachaPoolID).item_id;
                        }
                        else
                        {
                            itemID = firstTicketItem.item_id;
                        }
                    }
                    else
                    {
                        IGachaItem randomTicketItem = gachaItemDic.GetGachItemByPercent(settings.gacha_pool_ticket, gachaItemDic.GetRandomPercent());
                        if (randomTicketItem == null)
                        {
                            itemID = gachaItemDic.GetGachItemByPercent(user.gachaData.currentGachaPoolID, gachaItemDic.GetRandomPercent()).item_id;
                        }
                        else
                        {
                            itemID = randomTicketItem.item_id;
                        }
                    }

                }
                else
                {
                    if (!user.gachaData.hasGachaData)
                    {
                        isFirstGacha = true;
                        itemID = gachaItemDic.GetFirstGachItem(user.gachaData.currentGachaPoolID).item_id;
                    }
                    else
                    {

                        itemID = gachaItemDic.GetGachItemByPercent(user.gachaData.currentGachaPoolID, gachaItemDic.GetRandomPercent()).item_id;
                    }

                    // Counted only for diamond draws; CheckGachaProgress reads this to decide
                    // whether the streak continues.
                    diamondGachaCount++;
                }
            }

            

            isNewItem = user.gachaData.IsNewItem(itemID);
            user.gachaData.AddGachaItemOfPool(user.gachaData.currentGachaPoolID, itemID);
            var avatarItem = avatarItemDic.GetAvatarItemByID(itemID);
            avatarItem.item_des = localizationService.GetText(avatarItem.item_des_key);
            avatarID = avatarItem.GetAvatarID();

            isNewAvatar = IsGachaNewAvatar(avatarID);
            CaculateScoreUp(avatarID, view.oldScoreLevel);

            OnRefreshAvatar("idle");

            if (isNewAvatar)
            {
                getNewAvatarSignal.Dispatch(avatarID);
                int newCharacterID = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT;
                newCharacterID *= CharacterConstants.CHARACTER_NUM_LIMIT;
                if (!uiState.avatarState.getNewAvatarID.Contains(newCharacterID))
                {
                    uiState.avatarState.getNewAvatarID.Add(newCharacterID);
                }
            }

            var avatarName = localizationService.GetText("gacha_get_new", localizationService.GetText(avatarItem.item_name));
            updateGachaData.Dispatch();
            CaculateScoreUp(avatarID, view.newScoreLevel);

            int oldGachaCredit = user.gachaData.gachaCredit;
            int deltaCredit = 0;

            if (isNewItem)
            {
                deltaCredit = 0;
                uiState.gachaState.newItemID = avatarItem.id;
            }
            else
            {
                deltaCredit = 20;
            }

            if (activity.creditUp)
            {
                deltaCredit = (int)(deltaCredit * 1.5f);
            }
            int curTotalItemNum = user.gachaData.GetAllItemNum();
            string gachaType = view.isCurrencyGacha ? "coins" : "tickets";
            if (view.isDiamondGacha)
            {
                gachaType = "diamond";
            }
            // Price is measured as the stored balance minus the view balance. It is computed
            // before the reconciliation further down brings the stored value into line, so it
            // still holds the amount spent on this draw.
            int price = view.isCurrencyGacha ? user.coin - view.coin : user.gachaData.gachaTicket - view.ticket;
            if (view.isDiamondGacha)
            {
                price = user.currency - view.diamond;
            }

            // itemNum and gatchProgess both carry the total item count taken after this draw was
            // added.
            var data = new TrackGacha.TrackGachaData()
            {
                gachaType = gachaType,
                price = price,
                itemNum = curTotalItemNum,
                itemName = localizationService.GetText(avatarItem.item_name),
                gatchProgess = curTotalItemNum,
                themeName = "Theme_" + user.gachaData.currentGachaPoolID,
                itemType = 0,
                wSource = "Home",
                rareStatus = 0,
                gachaTicketNum = user.gachaData.gachaTicket,
            };

            trackGachaSignal.Dispatch(data);

            if (view.isCurrencyGacha)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("type", "gacha");
                dic.Add("amount", 1.ToString());

                pitaya.pushLog(dic);
            }

            if (view.isDiamondGacha)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("type", "diamondGacha");
                dic.Add("amount", 1.ToString());

                pitaya.pushLog(dic);
            }

            int currentCoin = view.coin;
            int currentTicket = view.ticket;
            // A single diamond draw costs one fifth of the configured diamond price; a price of
            // 500 would charge 100 per draw. The charge is made only when the user holds at least
            // that much currency.
            int diamond = pricing.gachaDiamondCost / 5;

            if (user.coin > currentCoin)
            {
                pitaya.syncEcnomicLaw(user.HandleCoin(0, currentCoin - user.coin), "Gacha");
            }

            if (user.gachaData.gachaTicket > currentTicket)
            {
                user.gachaData.gachaTicket = currentTicket > 0 ? currentTicket : 0;
            }

            if (view.isDiamondGacha && user.currency >= diamond)
            {
                pitaya.syncEcnomicLaw(user.HandleCurrency(-diamond, false, "DiamondGacha", 1L), "DiamondGacha");
                payCheckMissionDone.Dispatch(new MissionVO(3, 0, diamond));
            }

            updateAppUI.Dispatch();
            if (isNewItem)
            {
                user.myPageData.newItem = itemID;
            }

            view.progressDelta = deltaCredit;
            view.progressTotal = oldGachaCredit;
            user.gachaData.gachaCredit += deltaCredit;

            // The fields isNewItem, isNewAvatar and avatarID are already set for this draw, and
            // ShowGachaEnd and RefreshScorePanel read them; the save is dispatched last, after
            // every balance and credit change.
            ShowGachaEnd(avatarItem, avatarName, isFirstGacha);
            RefreshScorePanel();
            missionDone.Dispatch(new MissionVO(9, 0, 1));
            RefreshSpecialTicket();
            RefreshCoinDiamond();
            saveUserdata.Dispatch(false);
        }

        /// <summary>
        /// Listener for updateAppUI; it copies the stored balances into the view so later draws
        /// reconcile against current values.
        /// </summary>
        private void RefreshCoin()
        {
            view.coin = user.coin;
            view.diamond = user.currency;
            RefreshCoinDiamond();
        }

        /// <summary>
        /// A duplicate shows a result without a theme name. A new item looks up the theme of the
        /// avatar's character and passes a close callback. On the first gacha that callback
        /// dispatches the tutorial's close_gacha step, and because it then clears the captured
        /// flag, a repeated call does not dispatch again.
        /// </summary>
        private void ShowGachaEnd(IAvatarItem avatarItem, String itemName, bool isFirstGacha)
        {
            if (!isNewItem)
            {
                view.RefreshGachaEnd(true, avatarItem, itemName, false, avatarID, avatarItem.item_des, "");
            }
            else
            {
                var theme = themeLevelList.getThemeByID(characterInfoList.GetCharacterByID(avatarID).themeID);
                theme.themeName = localizationService.GetText(theme.themeName_key);
                view.RefreshGachaEnd(false, avatarItem, itemName, isNewAvatar, avatarID, avatarItem.item_des, theme.themeName,
                    () =>
                    {
                        if (isFirstGacha)
                        {
                            commonTutorialSignal.Dispatch("close_gacha");
                        }

                        isFirstGacha = false;
                    });
            }
        }


        /// <summary>
        /// Sums the buffs of every item the user owns for the avatar into the caller's list,
        /// clearing it in place so the view's own list object is updated. The list ends up as three
        /// entries in this order: total score_up, skill_up and speed_up. For example, two buffs
        /// with score_up 5 and 3 give 8 in the first entry.
        /// </summary>
        private void CaculateScoreUp(int avatarID, List<int> scoreUp)
        {
            List<int> itemIDList = user.avatarData.GetItemIDOfAvatar(avatarID);
            List<IAvatarItem> avatarItems = avatarItemDic.GetAvatarGotItems(itemIDList);
            IBuff buff = null;
            int mSkill = 0;
            int mCharge = 0; 
            int mSpeed = 0;  
            for (int i = 0; i < avatarItems.Count; i++)
            {
                List<int> buffs = avatarItems[i].GetBuffList();
                for (int j = 0; j < buffs.Count; j++)
                {
                    buff = buffDic.getBuffById(buffs[j]);
                    mSkill += buff.score_up;
                    mCharge += buff.skill_up;
                    mSpeed += buff.speed_up;
                }
            }

            scoreUp.Clear();
           
            scoreUp.Add(mSkill);
            scoreUp.Add(mCharge);
            scoreUp.Add(mSpeed);
        }

        private void RefreshCoinDiamond()
        {
            // The "n0" format adds group separators and no decimals, for example 12,345.
            view.currencyText = user.showCurrency.ToString("n0");
            view.coinText = user.showCoin.ToString("n0");
        }

        /// <summary>
        /// Clears the special ticket selection and rebuilds the ticket tooltip. With both kinds
        /// held it shows two lines joined by a newline; with only special tickets, just that line;
        /// otherwise the normal ticket line, even when the count is zero.
        /// </summary>
        private void RefreshSpecialTicket()
        {
            view.currentSpecialTicket = 0;
            view.specialTicketNum = user.gachaData.specialTicketNum;
            string normalTicketNUm = "";
            string specialTicketNUm = "";

            if (view.ticket > 0 && view.specialTicketNum > 0)
            {
                normalTicketNUm = localizationService.GetText("normal_ticket_num", view.ticket);
                specialTicketNUm = localizationService.GetText("special_ticket_num", view.specialTicketNum);
                view.totalTicketNumTip = normalTicketNUm + "\n" + specialTicketNUm;
            }
            else if (view.specialTicketNum > 0)
            {
                specialTicketNUm = localizationService.GetText("special_ticket_num", view.specialTicketNum);
                view.totalTicketNumTip = specialTicketNUm;
            }
            else
            {
                normalTicketNUm = localizationService.GetText("normal_ticket_num", view.ticket);
                view.totalTicketNumTip = normalTicketNUm;
            }
        }

        /// <summary>
        /// The whole refresh is wrapped in a try block; on any exception it logs which injected
        /// services or data objects were null and leaves the view partly refreshed.
        /// </summary>
        public override void RefreshView()
        {
            try
            {
                worldMapHideAvatarSignal.Dispatch(false);
                worldMapHideFriendAvatarSignal.Dispatch(false);
                audioService.Play(AudioId.MenuAppearance);
                view.avatarAnimationList = avatarAnimationList;

                // Pool selection runs in order and the last match wins: the default pool, then the
                // level-60 pool once maxLevelIndex reaches its threshold, then pool 1000 whenever
                // any rate-up activity is set.
                user.gachaData.currentGachaPoolID = settings.gacha_pool_index_1;
                if (user.maxLevelIndex >= settings.gacha_pool_open_60)
                {
                    user.gachaData.currentGachaPoolID = settings.gacha_pool_index_60;
                }
                if (activity.rateUpAvatar > 0 || activity.rateUpTheme > 0)
                {
                    user.gachaData.currentGachaPoolID = 1000;
                }

                hasNew = user.gachaData.HasNewItemOfPool(gachaItemDic.GetGachaItemsByPoolID(user.gachaData.currentGachaPoolID));
                view.coin = user.coin;
                view.diamond = user.currency;
                view.ticket = user.gachaData.gachaTicket;
                view.ticket_cost = pricing.gachaTicketCost;
                view.ticket_cost_str = view.ticket_cost.ToString();
                // The discounted coin price applies only when the discount activity is on and the
                // pool still has new items; originCost always carries the full price so the view
                // can show both.
                view.cost = activity.discountGacha && hasNew ? pricing.gachaCoinCostDiscount : pricing.gachaCoinCost;
                view.originCost = pricing.gachaCoinCost;
                view.costDiamond = pricing.gachaDiamondCost;
                view.RefreshProgressBar(user.gachaData.gachaCredit, 0);
                isNewItem = false;
                isNewAvatar = false;

                view.Refresh();
                // Runs after view.Refresh so the exchange offer, diamond streak or reset state is
                // applied on top of the freshly drawn view.
                CheckGachaProgress();
                
                if (trackingService.persistentData != null)
                {
                    trackingService.persistentData.data.gachaOpenNum++;
                }

                // Builds a character ID from the last two digits of rateUpAvatar. For example, 212
                // gives 12 * 1000 + 3 = 12003; when no character exists for that ID the name
                // passed is empty.
                int id = activity.rateUpAvatar % 100 * 1000 + 3;
                var avatarInfo = characterInfoList.GetCharacterByID(id);
                view.SetActivity(activity.creditUp && hasNew, hasNew ? activity.rateUpAvatar : 0, hasNew ? activity.rateUpTheme : 0, avatarInfo != null ?  ModelInstance.Instance.localizationService.GetText(avatarInfo.avatar_name) : "");

                RefreshSpecialTicket();
                RefreshCoinDiamond();
            }
            catch (Exception)
            {
                bool audio_null = audioService == null;
                bool GachaView_null = view == null;
                bool user_null = user == null;
                bool user_gachanull = (user == null || user.gachaData == null);
                bool activity_null = activity == null;
                bool trackSer_null = trackingService == null;
                bool trackperdata_null = (trackingService == null || trackingService.persistentData == null);
                bool trackdata_null = (trackingService == null || trackingService.persistentData == null || trackingService.persistentData.data == null);
                Log.Error("GachaMediator RefreshView ", "audionnull->" + audio_null + ";viewnull->" + GachaView_null + ";usernull->" + user_null + ";usergachanull->" + user_gachanull + ";activitynull->" + activity_null + ";trackSernull->" + trackSer_null + ";trackperdatanull->" + trackperdata_null + ";trackdatanull->" + trackdata_null);
            }
        }
        
        /// <summary>
        /// Returns true only when credit has reached 100 and the exchange offer was shown.
        /// Otherwise it either starts the next diamond draw (streak count 1 to 4 and the pool still
        /// has new items) or resets the streak and returns the view to state 0. If this runs after
        /// each diamond draw, the streak ends after the fifth draw, when the count reaches 5.
        /// </summary>
        private bool CheckGachaProgress()
        {
            if (user.gachaData.gachaCredit >= 100)
            {
                List<int> curGotItems = user.gachaData.GetAllItems();
                // Exchange candidates are pool items not yet owned; when none remain, nothing is
                // offered even with full credit.
                List<int> itemIDs = gachaItemDic.GetGachaRandomItemsExclude(user.gachaData.currentGachaPoolID, curGotItems);
                if (itemIDs.Count <= 0)
                {
                    return false;
                }

                // A stored comma-separated list of item IDs is reused only if every stored ID is
                // still a candidate; otherwise the fresh candidates are shown. This file writes
                // the key only to clear it in OnCreditExchange.
                string lastExchangeItems = PlayerPrefs.GetString("LastExchangeRandomItems", "");
                if (!string.IsNullOrEmpty(lastExchangeItems))
                {
                    bool sameAsLast = true;
                    List<int> lastList = new List<int>();
                    string[] contents = lastExchangeItems.Split(',');
                    foreach (var content in contents)
                    {
                        var lastItemID = int.Parse(content);
                        lastList.Add(lastItemID);
                        if (!itemIDs.Contains(lastItemID))
                        {
                            sameAsLast = false;
                        }
                    }

                    if (sameAsLast)
                    {
                        IList<IAvatarItem> avatarItemList = avatarItemDic.GetAvatarGotItems(lastList);
                        view.RefreshCreditExchange((avatarItemList).ToArray(), isNewItem, isNewAvatar);
                    }
                    else
                    {
                        lastList.Clear();
                        IList<IAvatarItem> avatarItemList = avatarItemDic.GetAvatarGotItems(itemIDs);
                        view.RefreshCreditExchange((avatarItemList).ToArray(), isNewItem, isNewAvatar);
                    }
                }
                else
                {
                    IList<IAvatarItem> avatarItemList = avatarItemDic.GetAvatarGotItems(itemIDs);
                    view.RefreshCreditExchange((avatarItemList).ToArray(), isNewItem, isNewAvatar);
                }

                return true;
            }
            else if (diamondGachaCount > 0 && diamondGachaCount < 5 &&
                     user.gachaData.HasNewItemOfPool(
                         gachaItemDic.GetGachaItemsByPoolID(user.gachaData.currentGachaPoolID)))
            {
                {
                    view.RefreshProgressBar(user.gachaData.gachaCredit, 0);
                    view.SetState(1, () =>
                    {
                        view.isCurrencyGacha = false;
                        view.isDiamondGacha = true;
                    });
                    isNewItem = false;
                    isNewAvatar = false;
                    // Starts the next diamond draw directly; the state callback marks the view as
                    // a diamond draw so the price and logging branches in OnGachaDone take the
                    // diamond path.
                    OnGachaDone(false, true);
                }
            }
            else
            {
                {
                    diamondGachaCount = 0;
                    view.RefreshProgressBar(user.gachaData.gachaCredit, 0);
                    view.SetState(0, null);
                    isNewItem = false;
                    isNewAvatar = false;
                }
            }

            return false;
        }

        /// <summary>
        /// An avatar counts as complete when the user owns its mini and holds as many of its items
        /// as the character defines. The panel also receives whether credit has reached the
        /// exchange threshold of 100.
        /// </summary>
        private void RefreshScorePanel()
        {
            ICharacterInfo characterInfo = characterInfoList.GetCharacterByID(avatarID);
            List<int> got = user.avatarData.GetItemIDOfAvatar(avatarID);
            bool hasComplete = user.miniLevelData.isMapMiniGot(characterInfo.miniChar) && characterInfo.getItemsID().Count == got.Count;
            view.RefreshAvatarScorePanel(isNewItem, isNewAvatar, user.gachaData.gachaCredit >= 100, hasComplete);
        }

        /// <summary>
        /// Shows the world map avatars again, which RefreshView hid, before leaving the screen.
        /// </summary>
        private void OnCancel()
        {
            worldMapHideAvatarSignal.Dispatch(true);
            worldMapHideFriendAvatarSignal.Dispatch(true);
            refreshGachaTipSignal.Dispatch();
            managedViewEvent.Dispatch("!Cancel");
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        /// <summary>
        /// Fills the shared confirm context and then opens the common view. Confirming clears any
        /// pending purchase completion handler before opening the coin shop; OnDiamondShop follows
        /// the same order for the currency shop.
        /// </summary>
        private void OnCoinShop()
        {
            commonConfirmContext.descLabel = localizationService.GetText("code_noenough_coin");
            commonConfirmContext.icon = "hud_c_icon";
            commonConfirmContext.num = 0;
            commonConfirmContext.state = 2;
            commonConfirmContext.callback = () =>
            {
                buyCoinEnvironment.completeHandler = null;
                managedViewEvent.Dispatch("!AddCoin");
            };
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        private void OnDiamondShop()
        {
            commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
            commonConfirmContext.icon = "hud_d_icon";
            commonConfirmContext.num = 0;
            commonConfirmContext.state = 2;
            commonConfirmContext.callback = () =>
            {
                buyCurrencyEnvironment.completeHandler = null;
                managedViewEvent.Dispatch("!AddCurrency");
            };
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        private void OutOfTicket()
        {
            commonConfirmContext.descLabel = localizationService.GetText("code_noenough_ticket");
            commonConfirmContext.icon = "gacha_ticket";
            commonConfirmContext.num = 0;
            commonConfirmContext.state = 8;
            commonConfirmContext.callback = () =>
            {
            };
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Returns the three localized score lines for one item, in the form "label: +N". A missing
        /// item gives an empty list rather than an error.
        /// </summary>
        private List<string> GetScoreUp(int itemID)
        {
            List<string> scores = new List<string>();
            IAvatarItem avatarItem = avatarItemDic.GetAvatarItemByID(itemID);
            if (avatarItem == null)
            {
                return scores;
            }

            IBuff buff = null;
            int mSkill = 0;
            int mCharge = 0; 
            int mSpeed = 0;  
            List<int> buffs = avatarItem.GetBuffList();
            for (int i = 0; i < buffs.Count; i++)
            {
                buff = buffDic.getBuffById(buffs[i]);
                mSkill += buff.score_up;
                mCharge += buff.skill_up;
                mSpeed += buff.speed_up;
            }

            scores.Add(localizationService.GetText("avatarscreen_normal_score") + ": " + "+" + mSkill);
            scores.Add(localizationService.GetText("avatarscreen_skill_score") + ": " + "+" + mCharge);
            scores.Add(localizationService.GetText("avatarscreen_skill_charge") + ": " + "+" + mSpeed);

            return scores;
        }

        private void OnClickItemTip(int id, int index)
        {
            IAvatarItem avatarItem = avatarItemDic.GetAvatarItemByID(id);
            var itemName = localizationService.GetText(avatarItem.item_name);
            var themeInfo = themeLevelList.getThemeByID(characterInfoList.GetCharacterByID(avatarItem.GetAvatarID()).themeID);
            var themeName = localizationService.GetText(themeInfo.themeName_key);
            var scores = GetScoreUp(id);
            view.ShowItemTip(index, itemName, themeName, scores, avatarItem.GetAvatarID());
        }

        /// <summary>
        /// Spends the full credit on the chosen item. It clears the stored candidate list and
        /// resets credit and the progress values to 0 before recording the item, then runs the same
        /// new-avatar, score and result steps as a draw, without any currency reconciliation.
        /// </summary>
        private void OnCreditExchange(int id)
        {
            PlayerPrefs.SetString("LastExchangeRandomItems", "");
            PlayerPrefs.Save();

            user.gachaData.gachaCredit = 0;
            view.progressDelta = 0;
            view.progressTotal = 0;
            isNewItem = user.gachaData.IsNewItem(id);
            user.gachaData.AddGachaItemOfPool(user.gachaData.currentGachaPoolID, id);
            var avatarItem = avatarItemDic.GetAvatarItemByID(id);
            avatarID = avatarItem.GetAvatarID();
            CaculateScoreUp(avatarID, view.oldScoreLevel);
            OnRefreshAvatar("idle");
            avatarItem.item_des = localizationService.GetText(avatarItem.item_des_key);
            isNewAvatar = IsGachaNewAvatar(avatarItem.GetAvatarID());

            var avatarName = localizationService.GetText("gacha_get_new", localizationService.GetText(avatarItem.item_name));
            updateGachaData.Dispatch();
            CaculateScoreUp(avatarID, view.newScoreLevel);
            if (isNewAvatar)
            {
                getNewAvatarSignal.Dispatch(avatarID);
                int newCharacterID = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT;
                newCharacterID *= CharacterConstants.CHARACTER_NUM_LIMIT;
                if (!uiState.avatarState.getNewAvatarID.Contains(newCharacterID))
                {
                    uiState.avatarState.getNewAvatarID.Add(newCharacterID);
                }
            }

            if (!isNewItem)
            {
                view.RefreshGachaEnd(true, avatarItem, avatarName, false, avatarID, avatarItem.item_des, "");
            }
            else
            {
                var theme = themeLevelList.getThemeByID(characterInfoList.GetCharacterByID(avatarItem.GetAvatarID()).themeID);
                theme.themeName = localizationService.GetText(theme.themeName_key);
                view.RefreshGachaEnd(false, avatarItem, avatarName, isNewAvatar, avatarID, avatarItem.item_des, theme.themeName);
            }

            saveUserdata.Dispatch(false);
            RefreshScorePanel();
        }

        /// <summary>
        /// Uses a local flag, leaving the field set by RefreshView unchanged. The sell-up state is
        /// turned on only when the current pool holds no new items.
        /// </summary>
        private void CheckHasNewItem()
        {
            bool hasNew = user.gachaData.HasNewItemOfPool(gachaItemDic.GetGachaItemsByPoolID(user.gachaData.currentGachaPoolID));
            view.SetSellUp(!hasNew);
        }

        /// <summary>
        /// Looks up the character, owned items and mini for the current avatarID and picks the
        /// matching animation, so avatarID must already hold the drawn avatar.
        /// </summary>
        private void OnRefreshAvatar(string animtionType)
        {
            ICharacterInfo characterInfo = characterInfoList.GetCharacterByID(avatarID);
            List<int> itemIDList = user.avatarData.GetItemIDOfAvatar(avatarID);
            int miniID = user.miniLevelData.GetMiniIDByAvatar(characterInfo);
            IAvatarAnimation ani = avatarAnimations.GetAnimationOfType(avatarID, itemIDList, miniID, animtionType);
            view.RefreshAvatar(characterInfo, itemIDList, miniID, ani);
            IThemeLevel themeInfo = themeLevelList.getThemeByID(characterInfo.themeID);
            themeInfo.themeName = localizationService.GetText(themeInfo.themeName_key);
            view.themeName = themeInfo.themeName;
        }

        private void OnRefreshScoreUp()
        {
            view.RefreshScoreUp(view.oldScoreLevel, view.newScoreLevel);
        }

        private void OnCheckCreditExchange()
        {
            CheckGachaProgress();
        }

        /// <summary>
        /// Adds two announcement entries, the theme entry and then the item entry. Each InitItem
        /// receives the height used so far and returns its own height, which stacks the second
        /// entry below the first.
        /// </summary>
        private void OnSetAnnouncementPanel(GameObject announcementGrid, AnnouncementItem announcementItem)
        {
            GameObject themeAnnouncement = NGUITools.AddChild(announcementGrid.gameObject, announcementItem.gameObject);
            int height = 0;
            height += themeAnnouncement.GetComponent<AnnouncementItem>().InitItem(true, avatarItemDic, height);

            GameObject itemAnnouncement = NGUITools.AddChild(announcementGrid.gameObject, announcementItem.gameObject);
            height += itemAnnouncement.GetComponent<AnnouncementItem>().InitItem(false, avatarItemDic, height);
        }
    }
}
