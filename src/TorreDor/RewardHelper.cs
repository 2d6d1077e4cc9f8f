/*
 * Grants rewards to the user and loads several JSON-backed config tables. RewardHelper takes an
 * event-shop item or a reward ID, looks up the reward record, applies it to the user model, and
 * can then fill the shared common-confirm context and ask the view system to show it. The
 * serial-victory classes rebuild their box, period and reward tables on each Update and answer
 * lookups over them; several lookups fall back to the first entry when no ID matches. NoticeList
 * parses notices against server time, drops those that do not apply to this client, and works out
 * whether any should pop up and from which level.
 */
using Pitaya.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    /// <summary>
    /// Every confirmation dialog opened here writes into the single injected commonConfirmContext,
    /// calls Reset first, and then dispatches "!ShowCommonView".
    /// </summary>
    public class RewardHelper : IRewardHelper
    {
        /// <summary>
        /// These dependencies are supplied through the Inject attribute; no method here assigns
        /// them, so they must be set before any reward method runs.
        /// </summary>
        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject] public IEventShopItemList eventShopList { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }
        [Inject] public ILuckyBagItemList luckyBagList { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public BuyBoostsSignal buyBoost { get; set; }
        [Inject] public IBuyBoostsEnvironment buyBoostsEnvironment { get; set; }
        [Inject] public IBoostPurchase boostPurchase { get; set; }
        [Inject] public ICommonConfirm commonConfirmContext { get; set; }
        [Inject] public ILocalizationService localizationService { get; set; }
        [Inject] public GetNewAvatarSignal getNewAvatarSignal { get; set; }
        [Inject] public ICharacterInfoList characterInfoList { get; set; }
        [Inject] public IInfiniteItemList infiniteItemList { get; set; }
        [Inject] public IGachaItemDic gachaitemDic { get; set; }

        /// <summary>
        /// Compared as raw ints against IEventShopItem.rewardType; there is no member for 4, so a
        /// shop item with that type matches no case in AddReward.
        /// </summary>
        public enum RewardType
        {
            Head = 0,
            SubReward = 1,
            Mini = 2,
            Banner = 3,
            InfiniteHeart = 5,
            LuckyBag = 6,
        }

        /// <summary>
        /// Applies the reward of one event-shop item, then charges its price, records the purchase
        /// and saves. The charge and record steps run after the switch whatever the reward type
        /// was, including types no case matches and handlers that return early.
        /// </summary>
        public void AddReward(int id)
        {
            var shopItem = eventShopList.GetItemByID(id);
            switch (shopItem.rewardType)
            {
                case (int)RewardType.Head:
                    OnReceiveHeadWithConfir(shopItem);
                    break;
                case (int)RewardType.SubReward:
                    OnReceiveAwardWithConfirm(shopItem);
                    break;
                case (int)RewardType.Mini:
                    OnReceiveMiniWitConfim(shopItem);
                    break;
                case (int)RewardType.Banner:
                    OnReceiveBannerWithConfig(shopItem);
                    break;
                case (int)RewardType.InfiniteHeart:
                    OnReceiveInfiniteHeartWithConfig(shopItem);
                    break;
                case (int)RewardType.LuckyBag:
                    OnReceiveLuckyBag(shopItem);
                    break;
            }
            // Currency is taken from, and the purchase counted against, the event the item belongs
            // to; one unit is recorded per call.
            user.eventShopData.SubEventCurrency(shopItem.eventID, shopItem.price);
            user.eventShopData.AddShopItem(shopItem.eventID, shopItem.rewardID, 1);
            // Saves once at the end, so all user changes made by the chosen handler are written
            // together.
            saveUser.Dispatch(false);
        }

        /// <summary>
        /// Returns true and dispatches getNewAvatarSignal when the character linked to this mini is
        /// not yet in the avatar set built from the user's owned avatars and minis; otherwise
        /// returns false without side effects.
        /// </summary>
        private bool CheckNewAvatar(int miniID)
        {
            var character = characterInfoList.GetCharacterByMiniID(miniID);
            var hadAvatarlist = user.avatarData.GetAllAvatarIDByItem();
            var hadMinilist = user.miniLevelData.GetAllMini();
            var allAvataList = characterInfoList.GetAllAvatarID(hadAvatarlist, hadMinilist);
            bool isNewAvatar = false;
            if (allAvataList.Contains(character.id) == false)
            {
                isNewAvatar = true;
                getNewAvatarSignal.Dispatch(character.id);
            }
            return isNewAvatar;
        }

        void OnReceiveMiniWitConfim(IEventShopItem shopItem, bool showConfirm = true)
        {
            // Runs before the mini ID is added to the user's map records below.
            CheckNewAvatar(shopItem.rewardID);

            user.miniLevelData.AddMapGotMiniID(shopItem.rewardID);
            // Callers that pass false get the reward with no dialog.
            if (showConfirm == false)
            {
                return;
            }
            commonConfirmContext.Reset();
            // Text comes from the shop item's own description key, not the reward record.
            commonConfirmContext.descLabel = localizationService.GetText(shopItem.descKkey);
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = CommonConfirmState.MSG;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void OnReceiveHeadWithConfir(IEventShopItem shopItem, bool showConfirm = true)
        {
            // The reward record's type field carries the head ID, not a category.
            IReward reward = rewardDic.GetItemByID(shopItem.rewardID);

            // Types above 10000 go whole to AddGiftDHead; the rest keep only the last three
            // digits, e.g. 1005 becomes head 5. This mirrors the two ranges IsAvatarHead accepts.
            if (reward.type > 10000)
            {
                user.AddGiftDHead(reward.type);
            }
            else
            {
                user.AddGiftHead(reward.type % 1000);
            }

            if (showConfirm == false)
            {
                return;
            }
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText(shopItem.descKkey);
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = CommonConfirmState.MSG;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void OnReceiveBannerWithConfig(IEventShopItem shopItem, bool showConfirm = true)
        {
            IReward reward = rewardDic.GetItemByID(shopItem.rewardID);

            // Banners are stored as strings of the reward type; the contains check keeps the list
            // free of duplicates when the same banner is bought again.
            if (user.totalBanners.Contains(reward.type.ToString()) == false)
            {
                user.totalBanners.Add(reward.type.ToString());
            }

            if (showConfirm == false)
            {
                return;
            }
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText(shopItem.descKkey);
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = CommonConfirmState.MSG;
            managedViewEvent.Dispatch("!ShowCommonView");
        }
        void OnReceiveInfiniteHeartWithConfig(IEventShopItem shopItem, bool showConfirm = true)
        {
            IReward reward = rewardDic.GetItemByID(shopItem.rewardID);
            // Converts the reward type into a duration in minutes through the infinite-item table.
            int addInfiniteheartLimitMinute = infiniteItemList.GetInfiniteHeartMinutes(reward.type);
            // A zero or negative duration grants nothing and also skips the dialog, because of the
            // early return.
            if (addInfiniteheartLimitMinute > 0)
            {
                user.AddInfiniteHeartEndDateTime(addInfiniteheartLimitMinute);
            }
            else return;

            if (showConfirm == false)
            {
                return;
            }

            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText(shopItem.descKkey);
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = CommonConfirmState.MSG;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Draws one lucky-bag entry by weight from the entries of this bag the user has not
        /// already received, and sends its mail to the user.
        /// </summary>
        void OnReceiveLuckyBag(IEventShopItem shopItem, bool showConfirm = true)
        {
            // Entries the user has already received are removed before weighting, so each entry
            // can be won once; when all are taken the list is empty.
            List<ILuckyBagItem> currentLuckyBagItemList = luckyBagList.GetLuckyBagsByID(shopItem.rewardID).FindAll(a => { return !user.luckyBagHaveGet.Contains(a.id); });
            int allWeight = 0;
            currentLuckyBagItemList.ForEach(a => { allWeight += a.weight; });

            // An empty or zero-weight pool returns here, before any mail, save or dialog.
            if (allWeight <= 0)
            {
                return;
            }

            // Next's upper bound is exclusive, so randomWeight lies in 1..allWeight inclusive.
            int randomWeight = new System.Random().Next(1, allWeight + 1);
            int currentWeight = 0;
            string mid = "";
            // Walks the cumulative weights and takes the first entry whose running total reaches
            // randomWeight. With weights 3, 5, 2 (total 10) and a roll of 4, the totals are 3 then
            // 8, so the second entry wins; a roll of 9 or 10 lands on the third.
            for (int i = 0; i < currentLuckyBagItemList.Count; i++)
            {
                currentWeight += currentLuckyBagItemList[i].weight;
                if (randomWeight <= currentWeight)
                {
                    mid = currentLuckyBagItemList[i].mailID;
                    // The winner is recorded before the mail is added, so the next draw excludes
                    // it.
                    user.luckyBagHaveGet.Add(currentLuckyBagItemList[i].id);
                    break;
                }
            }

            // An entry with an empty mail ID gives no mail, save or dialog, although it has
            // already been recorded as received.
            if (string.IsNullOrEmpty(mid))
            {
                return;
            }
            user.AddLocalMail(mid);
            // Saves here as well as in AddReward, so the draw is stored when this handler is
            // reached another way.
            saveUser.Dispatch(false);

            if (showConfirm == false)
            {
                return;
            }
            commonConfirmContext.Reset();
            // Uses a numeric state and a language-specific texture name in place of text labels,
            // unlike the other dialogs in this class.
            commonConfirmContext.state = 11;
            commonConfirmContext.imageTextureName = "luckybag_" + LocalFontContainer.Instance.language;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Grants a reward record by ID, chosen by its type through the if-else chain below, and by
        /// default shows no dialog. A type that matches no branch changes nothing, but the dialog
        /// can still be shown.
        /// </summary>
        public void AddRewardByID(int rewardID, bool showConfirm = false)
        {
            IReward reward = rewardDic.GetItemByID(rewardID);
            int rewardNum = reward.num;
            // Negative amounts are taken as their absolute value, e.g. -50 becomes 50.
            if (rewardNum < 0)
            {
                rewardNum = -rewardNum;
            }
            if (reward.type == (int)Reward.REWARD_TYPE.DIAMOND)
            {
                // Diamond grants are capped at 999 per call; the grant is passed to the economy
                // sync tagged "MailR" plus the reward ID.
                if (rewardNum > 999)
                {
                    rewardNum = 999;
                }
                
                pitaya.syncEcnomicLaw(user.HandleCurrency(rewardNum, false, "MailR" + reward.id), "MailR" + reward.id);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.HEART)
            {
                user.energy += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.COIN)
            {
                pitaya.syncEcnomicLaw(user.HandleCoin(0, 0, rewardNum),"MailR" + reward.id);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.GACHA_TICKET)
            {
                user.gachaData.gachaTicket += rewardNum;
            }
            else if (Reward.IsSpecialTicket(reward.type))
            {
                user.gachaData.AddSpeiciTicket(reward.type, rewardNum);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.ADD_HEART_LIMIT)
            {
                user.add_heart_limit += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.MAIL_FRIEND_POINT)
            {
                user.friendPoint += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.MAIl_FB_FRIEND_POINT)
            {
                user.friendPoint += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.AVATAR_HEART)
            {
                user.avatarHeart += rewardNum;
            }
            else if (IsInfiniteHeart(reward.type))
            {
                int addInfiniteheartLimitMinute = ModelInstance.Instance.infiniteItemList.GetInfiniteHeartMinutes(reward.type);
                user.AddInfiniteHeartEndDateTime(addInfiniteheartLimitMinute);
            }
            else if(reward.type>100)
            {
                // A positive time adds a timed boost whose expiry is the current server timestamp
                // plus reward.time seconds, appended to that boost type's list in
                // timeLimitedBoosts.
                if (reward.time > 0)
                {
                    user.timeLimitedBoosts[(BoostType) (reward.type)]
                        .Add(pitaya.GetCurrentServerTimestampSeconds() + reward.time);
                }
                else
                {
                    // With no time the boost is granted through the buy-boost signal; the complete
                    // handler is cleared first so no earlier purchase callback runs for this
                    // grant.
                    buyBoostsEnvironment.completeHandler = null;
                    boostPurchase.type = (BoostType)reward.type;
                    buyBoost.Dispatch(rewardNum, false);
                }
            }
            if (!showConfirm)
            {
                return;
            }
            // State 1 is the icon-and-amount layout; num shows the amount after the sign change
            // and diamond cap.
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
            commonConfirmContext.icon = reward.icon;
            commonConfirmContext.num = rewardNum;
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Grants a SubReward shop item. It follows the same type chain as AddRewardByID, adds
        /// avatar items and revive tickets, has no timed-boost path and no friend-point branches,
        /// and takes its dialog text from the shop item.
        /// </summary>
        void OnReceiveAwardWithConfirm(IEventShopItem shopItem, bool showConfirm = true)
        {
            IReward reward = rewardDic.GetItemByID(shopItem.rewardID);
            int rewardNum = reward.num;
            if (rewardNum < 0)
            {
                rewardNum = -rewardNum;
            }
            if (reward.type == (int)Reward.REWARD_TYPE.DIAMOND)
            {
                if (rewardNum > 999)
                {
                    rewardNum = 999;
                }                
                pitaya.syncEcnomicLaw(user.HandleCurrency(rewardNum, false, "MailR" + reward.id), "MailR" + reward.id);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.HEART)
            {
                user.energy += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.COIN)
            {
                pitaya.syncEcnomicLaw(user.HandleCoin(0, 0, rewardNum),"MailR" + reward.id);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.GACHA_TICKET)
            {
                user.gachaData.gachaTicket += rewardNum;
            }
            else if (Reward.IsSpecialTicket(reward.type))
            {
                user.gachaData.AddSpeiciTicket(reward.type, rewardNum);
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.ADD_HEART_LIMIT)
            {
                user.add_heart_limit += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.AVATAR_ITEM)
            {
                // For avatar items the item field holds the gacha item ID as text; int.Parse
                // throws on text that is not a number.
                int itemid = int.Parse(reward.item);
                List<int> userallItemID = user.gachaData.GetAllItems();
                // Items the user already owns, or IDs of zero or below, grant nothing and raise no
                // error.
                if (itemid > 0 && userallItemID.Contains(itemid) == false)
                {
                    int theMeID = gachaitemDic.GetThemeIDByID(itemid);
                    // A negative theme ID means the item belongs to no gacha pool; that case is
                    // logged and nothing is added.
                    if (theMeID >= 0)
                    {
                        user.gachaData.AddGachaItemOfPool(theMeID, itemid);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Mail avatar item has no pool ,item id is " + itemid);
                    }

                }
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.AVATAR_HEART)
            {
                user.avatarHeart += rewardNum;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.REVIVE_TICKET)
            {
                user.reviveTicket += rewardNum;
            }
            else if (IsInfiniteHeart(reward.type))
            {
                int addInfiniteheartLimitMinute = ModelInstance.Instance.infiniteItemList.GetInfiniteHeartMinutes(reward.type);
                user.AddInfiniteHeartEndDateTime(addInfiniteheartLimitMinute);
            }
            else if(reward.type > 100)
            {
                // Every type above 100 that reached this point is granted as a boost purchase,
                // with the complete handler cleared first.
                buyBoostsEnvironment.completeHandler = null;
                boostPurchase.type = (BoostType)(reward.type);
                buyBoost.Dispatch(rewardNum, false);
            }
            if (!showConfirm)
            {
                return;
            }
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText(shopItem.descKkey);
            commonConfirmContext.icon = reward.icon;
            commonConfirmContext.num = rewardNum;
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch("!ShowCommonView");
        }
        /// <summary>
        /// True for 1001..2000 and for anything above 10000, the same ranges
        /// OnReceiveHeadWithConfir handles; e.g. 1500 and 10001 pass, 2001 does not.
        /// </summary>
        public static bool IsAvatarHead(int mailType)
        {
            if ((mailType > 1000 && mailType <= 2000) || mailType > 10000)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only for 2001..3000, bounds inclusive at the top.
        /// </summary>
        public static bool IsAvatarBanner(int mailType)
        {
            if (mailType > 2000 && mailType <= 3000)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for 5001..6000; AddRewardByID and OnReceiveAwardWithConfirm test this before
        /// their "&gt; 100" boost branch.
        /// </summary>
        public static bool IsInfiniteHeart(int rewardType)
        {
            if (rewardType > 5000 && rewardType <= 6000)
            {
                return true;
            }
            return false;
        }
    }


    /// <summary>
    /// Holds box contents grouped by box ID; each Update replaces all groups.
    /// </summary>
    public class SerialVictoryBoxConfigList : ISerialVictoryBoxConfigList, IUpdateable
    {
        public Dictionary<int, List<SerialVictoryBoxItemConfig>> serialVicBoxItemDatas { get; private set; }

        public SerialVictoryBoxConfigList()
        {
            serialVicBoxItemDatas = new Dictionary<int, List<SerialVictoryBoxItemConfig>>();
        }

        /// <summary>
        /// Clears first, so a reload never keeps entries from an earlier config; entries sharing a
        /// box_id are appended to one list in file order.
        /// </summary>
        public void Update(JSONNode data)
        {
            serialVicBoxItemDatas.Clear();
            var contentNodes = data.GetCollection("content");
            foreach (JSONNode itemNode in contentNodes)
            {
                SerialVictoryBoxItemConfig item = new SerialVictoryBoxItemConfig();
                item.Update(itemNode);
                if (!serialVicBoxItemDatas.ContainsKey(item.boxId))
                {
                    serialVicBoxItemDatas.Add(item.boxId, new List<SerialVictoryBoxItemConfig>());
                }
                serialVicBoxItemDatas[item.boxId].Add(item);
            }
        }

        /// <summary>
        /// Counts distinct box IDs, not item entries.
        /// </summary>
        public int GetBoxCount()
        {
            return serialVicBoxItemDatas.Count;
        }

        /// <summary>
        /// Returns a new list copied from the box's entries, so callers can change it without
        /// touching the table; returns null for an unknown box ID.
        /// </summary>
        public List<SerialVictoryBoxItemConfig> GetConfigListByBoxId(int boxId)
        {
            List<SerialVictoryBoxItemConfig> lists = null;
            foreach (var kv in serialVicBoxItemDatas)
            {
                if (kv.Key == boxId)
                {
                    lists = new List<SerialVictoryBoxItemConfig>(kv.Value);
                }
            }
            return lists;
        }

        /// <summary>
        /// Picks one entry by percent weight. Throws on an empty list because of list[0].
        /// </summary>
        public SerialVictoryBoxItemConfig GetRandomItem(List<SerialVictoryBoxItemConfig> list)
        {
            SerialVictoryBoxItemConfig item = list[0];
            int totalPercent = 0;
            int index = 0;
            foreach (var itemV in list)
            {
                totalPercent += itemV.percent;
            }
            // Range with int arguments excludes the upper bound, so r lies in 0..total-1. With
            // percents 20, 30, 50 and r = 25, the running totals are 20 then 50, and 50 > 25 picks
            // the second entry; if all percents are 0, r is 0 and no total exceeds it, so index 0
            // is returned.
            int r = UnityEngine.Random.Range(0, totalPercent);
            totalPercent = 0;
            for (int i = 0; i < list.Count; i++)
            {
                totalPercent += list[i].percent;
                if (totalPercent > r)
                {
                    index = i;
                    break;
                }
            }

            return list[index];
        }

        /// <summary>
        /// Compares only the first entry's boxType of that box with the given type; an unknown box
        /// ID gives false.
        /// </summary>
        public bool IsGoldBox(int boxId, int type)
        {
            bool isGold = false;
            foreach (var kv in serialVicBoxItemDatas)
            {
                if (kv.Key == boxId)
                {
                    isGold = kv.Value[0].boxType == type;
                    break;
                }
            }
            return isGold;
        }
    }

    public class SerialVictoryBoxItemConfig
    {
        public int id { get; set; }
        public int boxId { get; set; }
        public int type { get; set; }
        public int itemNum { get; set; }
        public int percent { get; set; }
        public int boxType { get; set; }
        public int CountLimit { get; set; }
        public string mailId { get; set; }
        public string anim { get; set; }
        public void Update(JSONNode data)
        {
            id = data.GetInt("id");
            boxId = data.GetInt("box_id");
            type = data.GetInt("type");
            itemNum = data.GetInt("item_num");
            percent = data.GetInt("percent");
            boxType = data.GetInt("box_type");
            // The JSON field "upper_limit" is stored as CountLimit.
            CountLimit = data.GetInt("upper_limit");
            mailId = data.GetString("mid");
            anim = data.GetString("anim");
        }
    }




    /// <summary>
    /// Holds period entries, each with a date window and level ranges, in file order.
    /// </summary>
    public class SerialVictoryPiciConfigList : ISerialVictoryPiciConfigList, IUpdateable
    {
        public List<SerialVictoryPiciItemConfig> SerialVicPiciDatas { get; private set; }

        public SerialVictoryPiciConfigList()
        {
            SerialVicPiciDatas = new List<SerialVictoryPiciItemConfig>();
        }

        public void Update(JSONNode data)
        {
            SerialVicPiciDatas.Clear();
            var contentNodes = data.GetCollection("content");
            foreach (JSONNode itemNode in contentNodes)
            {
                SerialVictoryPiciItemConfig item = new SerialVictoryPiciItemConfig();
                item.Update(itemNode);
                SerialVicPiciDatas.Add(item);
            }
        }

        /// <summary>
        /// Returns the entry with the given ID, or the first entry when none matches; throws if the
        /// list is empty.
        /// </summary>
        public SerialVictoryPiciItemConfig CurrentConfig(int id)
        {
            SerialVictoryPiciItemConfig item = SerialVicPiciDatas[0];
            foreach (var itemV in SerialVicPiciDatas)
            {
                if (itemV.id == id)
                {
                    item = itemV;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Returns the ID of the first entry whose window contains nowDate, both ends inclusive, or
        /// 0 when none does.
        /// </summary>
        public int CurrentPici(DateTime nowDate)
        {
            int id = 0;
            foreach (var item in SerialVicPiciDatas)
            {
                if (item.start_date <= nowDate && item.end_date >= nowDate)
                {
                    id = item.id;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Checks whether levelId falls inside any inclusive range of the given period. An unknown
        /// period ID uses the first entry's ranges, so the list must not be empty.
        /// </summary>
        public bool IsInLevelRange(int pici,int levelId)
        {
            bool isIn = false;
            SerialVictoryPiciItemConfig item = SerialVicPiciDatas[0];
            foreach (var itemV in SerialVicPiciDatas)
            {
                if (itemV.id == pici)
                {
                    item = itemV;
                    break;
                }
            }
            foreach (var itemKv in item.levelPairs)
            {
                if(levelId >= itemKv.Key && levelId <= itemKv.Value)
                {
                    isIn = true;
                    break;
                }
            }
            return isIn;
        }
    }

    public class SerialVictoryPiciItemConfig
    {
        public int id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public List<KeyValuePair<int, int>> levelPairs { get; set; }

        /// <summary>
        /// Parses one period; levelPairs is rebuilt on every call, so repeated updates do not stack
        /// ranges.
        /// </summary>
        public void Update(JSONNode data)
        {
            levelPairs = new List<KeyValuePair<int, int>>();
            id = data.GetInt("id");
            int start_year = data.GetInt("start_year");
            int start_month = data.GetInt("start_month");
            int start_days = data.GetInt("start_days");
            int start_hour = data.GetInt("start_hour");
            int start_min = data.GetInt("start_min");
            // A zero year, month or day makes the start the local time at parse, not a date from
            // the config; the end date below follows the same rule.
            if(start_year == 0 || start_month == 0 || start_days == 0)
            {
                start_date = DateTime.Now;
            }
            else
            {
                // The DateTime constructor throws for out-of-range parts such as month 13.
                start_date = new DateTime(start_year, start_month, start_days, start_hour, start_min, 0);
            }
            int end_year = data.GetInt("end_year");
            int end_month = data.GetInt("end_month");
            int end_days = data.GetInt("end_days");
            int end_hour = data.GetInt("end_hour");
            int end_min = data.GetInt("end_min");
            if (end_year == 0 || end_month == 0 || end_days == 0)
            {
                end_date = DateTime.Now;
            }
            else
            {
                end_date = new DateTime(end_year, end_month, end_days, end_hour, end_min, 0);
            }
            // item_value is a "|"-separated list of "low,high" pairs, e.g. "1,20|30,40" gives
            // (1,20) and (30,40); segments that do not split into exactly two parts are skipped,
            // while non-numeric parts make int.Parse throw.
            string item_value = data.GetString("item_value");
            string[] levelnum = item_value.Split('|');
            foreach (var levelRange in levelnum)
            {
                string[] itemstr = levelRange.Split(',');
                if (itemstr.Length == 2)
                {

                    KeyValuePair<int, int> kv =
                        new KeyValuePair<int, int>(int.Parse(itemstr[0]), int.Parse(itemstr[1]));
                    levelPairs.Add(kv);
                }
            }
            

        }

    }


    /// <summary>
    /// Holds reward rows that map a streak count (the row ID) to a box ID, a box count and buff
    /// IDs.
    /// </summary>
    public class SerialVictoryRewardConfigList : ISerialVictoryRewardConfigList, IUpdateable
    {
        public List<SerialVictoryRewardItemConfig> serialVicRewardDatas { get; private set; }

        public SerialVictoryRewardConfigList()
        {
            serialVicRewardDatas = new List<SerialVictoryRewardItemConfig>();
        }

        public void Update(JSONNode data)
        {
            serialVicRewardDatas.Clear();
            var contentNodes = data.GetCollection("content");
            foreach (JSONNode itemNode in contentNodes)
            {
                SerialVictoryRewardItemConfig item = new SerialVictoryRewardItemConfig();
                item.Update(itemNode);
                serialVicRewardDatas.Add(item);
            }
        }


        /// <summary>
        /// Returns the row whose ID equals serialCount, or the first row when none matches, so a
        /// streak beyond the table gets the first row's values; throws if the table is empty. The
        /// three getters below all go through this lookup.
        /// </summary>
        public SerialVictoryRewardItemConfig GetItemConfig(int serialCount)
        {
            SerialVictoryRewardItemConfig item = serialVicRewardDatas[0];
            foreach (var itemV in serialVicRewardDatas)
            {
                if (itemV.id == serialCount)
                {
                    item = itemV;
                    break;
                }
            }
            return item;
        }

        public List<int> GetBuffId(int serialCount)
        {
            return GetItemConfig(serialCount).buffId;
        }

        public int GetBoxId(int serialCount)
        {
            return GetItemConfig(serialCount).boxId;

        }

        public int GetBoxCount(int serialCount)
        {
            return GetItemConfig(serialCount).boxCount;
        }

        public int GetConfigCount()
        {
            return serialVicRewardDatas.Count;
        }

        /// <summary>
        /// Returns the ID of the last row using this box, or 1 when no row uses it.
        /// </summary>
        public int GetBoxMatchId(int boxId)
        {
            int matchid = 1;
            foreach (var itemV in serialVicRewardDatas)
            {
                if (itemV.boxId == boxId)
                {
                    matchid = itemV.id;
                }
            }
            return matchid;
        }
    }

    public class SerialVictoryRewardItemConfig
    {
        public int id { get; set; }
        public List<int> buffId { get; set; }
        public int boxId { get; set; }
        public int boxCount { get; set; }

        public void Update(JSONNode data)
        {
            // Created fresh on each Update; an empty or missing buff_id leaves it empty rather
            // than null.
            buffId = new List<int>();
            id = data.GetInt("id");
            boxId = data.GetInt("box_id");
            boxCount = data.GetInt("extraction_num");
            string buffIds = data.GetString("buff_id");
            if (!string.IsNullOrEmpty(buffIds))
            {
                // Buff IDs are ";"-separated integers; a part that is not a number makes int.Parse
                // throw.
                string[] buffidArray = ExtensionString.Split(buffIds, ";");
                foreach (var item in buffidArray)
                {
                    buffId.Add(int.Parse(item));
                }
            }
        }
    }
    /// <summary>
    /// One notice record; dates are only read from JSON, while pop_up is also cleared by
    /// NoticeList.UpdateByServerDate when the notice should not pop up.
    /// </summary>
    public class Notice : INotice, IUpdateable
    {
        public int id { get; set; }
        public int order { get; set; }
        public int platform { get; set; }
        public int lable_new { get; set; }
        public string type { get; set; }
        public DateTime date { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string content { get; set; }
        public string pic_url { get; set; }
        public string pic_name { get; set; }
        public string jump_type { get; set; }
        public string jump_url { get; set; }

        public DateTime start_time { get; set; }
        public DateTime over_time { get; set; }

        public bool pop_up { get; set; }
        public int unlock_level { get; set; }

        public int lock_level { get; set; }

        public string version_min { get; set; }
        public string version_max { get; set; }

        public string lang { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");
            order = data.GetInt("order");
            platform = data.GetInt("platform");
            lable_new = data.GetInt("lable_new");
            type = data.GetString("type");
            title = data.GetString("title", "");
            subtitle = data.GetString("subtitle", "");
            content = data.GetString("content");
            pic_url = data.GetString("pic_url");
            pic_name = data.GetString("pic_name");
            jump_type = data.GetString("jump_type");
            jump_url = data.GetString("jump_url");

            // Each date is parsed only when the lookup returns a non-null string; otherwise the
            // property keeps its previous value, which is default(DateTime) for a new Notice.
            string dateString = data.GetString("start_time");
            if (dateString != null)
            {
                start_time = DateTime.Parse(dateString);
            }
            dateString = data.GetString("over_time");

            if (dateString != null)
            {
                over_time = DateTime.Parse(dateString);
            }

            dateString = data.GetString("date");
            if (dateString != null)
            {
                date = DateTime.Parse(dateString);
            }

            // Only the value 1 turns pop-up on; any other number is false.
            pop_up = data.GetInt("pop_up") == 1;
            unlock_level = data.GetInt("unlock_level");

            lock_level = data.GetInt("lock_level");

            version_min = data.GetString("version_min");
            version_max = data.GetString("version_max");
            lang = data.GetString("lang");
        }
    }

    /// <summary>
    /// Keeps all notices that apply to this client, sorted by order in _noticeList, plus a
    /// per-level view in _noticeDic that CheckByLevel builds from it.
    /// </summary>
    public class NoticeList : INoticeList, IUpdateable
    {
        public INotice showNotice { get; set; }

        public Dictionary<int, INotice> noticeDic
        {
            get {
                return _noticeDic;
            }
        }
        public List<int> skipList
        {
            get
            {
                return _skipList;
            }
        }
        
        public ILocalizationService localizationService { get; set; }

        private Dictionary<int, INotice> _noticeDic = new Dictionary<int, INotice>();

        private List<INotice> _noticeList = new List<INotice>();

        /// <summary>
        /// Returns the notices CheckByLevel last selected, in dictionary order, not sorted by
        /// order.
        /// </summary>
        public List<INotice> GetAvailableNotice()
        {
            List<INotice> notices = new List<INotice>();
            foreach (var kv in _noticeDic)
            {
                notices.Add(kv.Value);
            }
            return notices;

        }

        /// <summary>
        /// Filters the sorted list directly, so it works without CheckByLevel and keeps the order
        /// values.
        /// </summary>
        public List<INotice> GetNoticeList(int maxLevel)
        {
            List<INotice> notices = new List<INotice>();
            foreach (var noticeKV in _noticeList)
            {
                if (noticeKV.unlock_level <= maxLevel)
                {
                    notices.Add(noticeKV);
                }
            }
            return notices;
        }

        public bool pop_up { get; set; }
        public int unlock_level { get; set; }

        private List<int> _skipList = new List<int>();


        /// <summary>
        /// Rebuilds _skipList from the saved "POPUP_NOTICE_2" preference, which holds alternating
        /// binary date and notice ID values separated by commas.
        /// </summary>
        private void LoadSkipList()
        {
            _skipList.Clear();
            string data = UnityEngine.PlayerPrefs.GetString("POPUP_NOTICE_2", "");

            if (data == "")
            {
                return;
            }

            string[] dd = ExtensionString.Split(data, ",");
            DateTime now = ModelInstance.Instance.pitayaService.nowDate;
            try
            {
                // Each loop pass reads two items: the date at i, then the ID after the extra ++i,
                // so i moves by two per pass.
                for (int i = 0; i < dd.Length; ++i)
                {
                    DateTime dateTime = DateTime.FromBinary(ExtensionString.ToLong(dd[i]));
                    int id = ExtensionString.ToInt(dd[++i]);
                    TimeSpan span = now - dateTime;

                    // Abs makes a saved time in the future count the same as one in the past; an
                    // ID is skipped only while it is within skipNoticeTime minutes of now.
                    if (System.Math.Abs(span.TotalMinutes) < ModelInstance.Instance.settings.skipNoticeTime)
                    {
                        _skipList.Add(id);
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse failure, including an odd item count that reads past the array end,
                // empties the whole skip list.
                _skipList.Clear();
                UnityEngine.Debug.LogError($"LoadSkipList error: msg={e}");
            }
        }

        /// <summary>
        /// Compares dotted version parts as numbers and returns the difference at the first part
        /// that differs; missing parts count as 0. "1.2" vs "1.2.0" gives 0, "1.10" vs "1.9" gives
        /// 1, "1.2" vs "1.3" gives -1. A part that is not a number makes int.Parse throw.
        /// </summary>
        private int CompareVersion(string[] verA,string[] verB)
        {
            int result = 0;
            int count = Math.Max(verA.Length, verB.Length);
            for (int i = 0; i < count; ++i)
            {
                int a = i < verA.Length ? int.Parse(verA[i]) : 0;
                int b = i < verB.Length ? int.Parse(verB[i]) : 0;
                result = a - b;
                if(result != 0)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The app version must not be below minVertion nor above maxVertion, both bounds
        /// inclusive; an empty bound is not checked.
        /// </summary>
        private bool IsVersionAvailable(string minVertion,string maxVertion)
        {
           string[] appShortVersion =
                BuildEnvironmentConfig.current.appVersion.Split('.');
            if (!string.IsNullOrEmpty(minVertion))
            {
                if (CompareVersion(appShortVersion, minVertion.Split('.')) < 0)
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(maxVertion))
            {
                if (CompareVersion(appShortVersion, maxVertion.Split('.')) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces _noticeDic with the notices whose unlock level is at or below maxLevel; a later
        /// notice with the same ID overwrites an earlier one.
        /// </summary>
        public void CheckByLevel(int maxLevel)
        {
            _noticeDic.Clear();
            foreach (INotice item in _noticeList)
            {
                if (item.unlock_level <= maxLevel)
                {
                    _noticeDic[item.id] = item;
                }
            }
        }

        public void Update(JSONNode data)
        {

        }

        /// <summary>
        /// Reloads all notices for the given server time. Results are reset first, the skip list is
        /// reloaded, then each notice is filtered, has its pop-up flag settled, and is added;
        /// pop_up ends true if any kept notice still pops up, and unlock_level holds the lowest
        /// unlock level among them.
        /// </summary>
        public void UpdateByServerDate(JSONNode data, DateTime serverDateNow)
        {
            string language = LocalFontContainer.Instance.language;
            showNotice = null;
            LoadSkipList();
            pop_up = false;
            // 999 is the starting value for the minimum search and stays when no notice pops up.
            unlock_level = 999;
            _noticeDic.Clear();
            _noticeList.Clear();
            try
            {
                var contentNodes = data.GetCollection("content");
                foreach (JSONNode itemNode in contentNodes)
                {
                    INotice notice = new Notice();
                    notice.Update(itemNode);
                    // Notices with platform 2 are dropped.
                    if (notice.platform == 2)
                    {
                        continue;
                    }
                    // A notice with a language set is kept only when it matches the current client
                    // language; an empty lang keeps it for all languages.
                    if (!string.IsNullOrEmpty(notice.lang) && notice.lang != language)
                    {
                        continue;
                    }
                    if(!IsVersionAvailable(notice.version_min,notice.version_max))
                    {
                        continue;
                    }
                    if (notice.pop_up)
                    {
                        // Pop-up is turned off outside the start..over window, ends inclusive, or
                        // when the user skipped this notice recently; the notice itself stays in
                        // the list.
                        if (notice.start_time > serverDateNow || notice.over_time < serverDateNow
                            || _skipList.Contains(notice.id))
                        {
                            notice.pop_up = false;
                        }
                    }

                    if (notice.pop_up)
                    {
                        if (unlock_level > notice.unlock_level)
                        {
                            unlock_level = notice.unlock_level;
                        }
                    }
                    pop_up |= notice.pop_up;
                    _noticeList.Add(notice);
                }
                // Sorted only when the loop finishes; if any notice throws, the catch leaves the
                // notices added before it in file order.
                var sorted = from items in _noticeList orderby items.order select items;
                _noticeList = sorted.ToList();
            }
            catch (Exception)
            {
                // The exception is not rethrown, so callers get whatever was loaded before the
                // failure.
                UnityEngine.Debug.LogError("Server Notice config error");
            }
        }
        
    }
}
