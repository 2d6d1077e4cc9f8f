/*
 * One entry of the diamond package shop: it shows a package's rewards, its original and discounted
 * diamond price and its remaining purchase count, and it runs the purchase. RefreshItem must run
 * first, because it caches the config entry and writes the labels that OnClickBuy later reads back
 * as the price and the remaining count. A purchase goes through a confirmation dialog, or through
 * a top-up dialog when diamonds are short. It then grants the rewards, deducts the discounted
 * price, raises the user's purchase count, refreshes the limit display and saves. The onBuy
 * callback passes the paid price to whoever owns the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using calmefen;

namespace TorreDor
{
    // 钻石礼包限时商店单项UI类
    public class DiamondPackagesShopItemView : MonoBehaviour
    {
        // 所有奖励条目UI类
        [Serializable]
        public class RewardItem
        {
            /// <summary>
            /// Showing or hiding the icon's parent object shows or hides the whole reward slot.
            /// </summary>
            public UI2DSprite icon;
            public UILabel rewardCount;
        }

        // 奖励条目类型(模板)
        public List<RewardItem> rewardItems;
        
        // 当前道具剩余购买次数
        public UILabel remainLimitBuyCount;
        // 折扣前钻石价格
        public UILabel orignialDimamondCost;
        // 折扣后钻石价格
        public UILabel discountDimaondCost;
        
        // 按钮描述: 购买/领取(重置)
        public UILabel labelClickBuy;
        // 点击购买/领取按钮
        public UIButton buttonClickBuy;
        // 已领取表示板
        public GameObject panelDisabledBuy;

        // 购买回调
        public Action<int> onBuy;

        // 配置表中对应的信息
        DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo bagInfo;
        
        // 刷新单项道具界面
        public void RefreshItem(DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo info)
        {
            // 检测条目数量是否一致
            if (rewardItems.Count != info.itemsRewardID.Count)
            {
                // The reward slots in the prefab must match the configured reward ids one to one;
                // on a mismatch nothing is drawn and bagInfo keeps its previous value.
                Debug.LogError("DiamondPackagesShopItem RefreshItem error: item count=" + rewardItems.Count + " reward id count=" + info.itemsRewardID.Count);
                return;
            }
            IRewardDic itemRewardDic = ModelInstance.Instance.rewardDic;
            IUser user = ModelInstance.Instance.user;
            for (int i = 0; i < info.itemsRewardID.Count; i++)
            {
                int rewardID = info.itemsRewardID[i];
                RewardItem rewardItem = rewardItems[i];
                // 检测是否有效（奖励0为空）
                if (rewardID <= 0)
                {
                    // A reward id of 0 or less marks an empty slot, so the slot is hidden and
                    // skipped.
                    rewardItem.icon.transform.parent.gameObject.SetActive(false);
                    continue;
                }
                rewardItem.icon.transform.parent.gameObject.SetActive(true);
                // 奖励道具icon
                IReward reward = itemRewardDic.GetItemByID(rewardID);
                // Icons are loaded from the mail_texture folder by the reward's icon name; a
                // failed load is logged below, but the slot stays visible.
                rewardItem.icon.sprite2D = calmefen.ResourcesEx.LoadResourcesOrLocal<Sprite>("mail_texture/" + reward.icon);
                // 奖励数量
                rewardItem.rewardCount.text = reward.num.ToString();
                if (null == rewardItem.icon.sprite2D)
                {
                    Debug.LogError("DiamondPackagesShopItem RefreshItem error: invalid icon name=" + reward.icon + " reward id=" + reward.id);
                }

                // 购买次数
                RefreshLimitBuyCount(info);

                // 原始价格
                orignialDimamondCost.text = info.priceDiamond.ToString();
                // 折扣后钻石价格
                discountDimaondCost.text = info.priceDiscount.ToString();
            }
            // 缓存起来，购买时点击按钮时查询
            bagInfo = info;
        }
        
        // 点击"点击购买按钮"
        public void OnClickBuy()
        {
            // Services are fetched from ModelInstance because this MonoBehaviour gets no
            // injection.
            ILocalizationService localizationService = ModelInstance.Instance.localizationService;
            ICommonConfirm commonConfirm = ModelInstance.Instance.commonConfirmContext;
            ManagedViewEventSignal managedViewEvent = ModelInstance.Instance.managedViewEvent;
            IBuyCurrencyEnvironment buyCurrencyEnv = ModelInstance.Instance.buyCurrencyEnvironment;

            // 检查道具购买次数
            if (IsNotEnoughBuyCount())
            {
                // The click is ignored when the remaining count shown on the label is below 1.
                return;
            }
            
            // 折扣后实际支付的价格
            int priceDec = discountDimaondCost.text.ToInt();
            // 检查钻石货币
            if (IsNotEnoughDimaond(priceDec))
            {
                // With too few diamonds a top-up dialog is shown instead. Its callback sets a
                // completion handler that calls OnClickBuy again when the currency screen
                // finishes, whatever isOnBuyDiamond says, so the checks and the confirmation run
                // again with the new balance.
                commonConfirm.descLabel = localizationService.GetText("code_noenough_dia");
                commonConfirm.icon = "hud_d_icon";
                commonConfirm.num = 0;
                commonConfirm.state = COMMON_CONFIRM_TYPE.ADD_DIAMOND;
                commonConfirm.callback = () => {
                    buyCurrencyEnv.completeHandler = (bool isOnBuyDiamond)=> {
                        OnClickBuy();
                    };
                    // 去充值
                    managedViewEvent.Dispatch("!AddCurrency");
                };
                managedViewEvent.Dispatch("!ShowCommonView");
                return;
            }

            // 钻石足够，点击购买按钮后弹框提醒钻石购买(实际支付为折扣后价格)
            commonConfirm.btnLabel = localizationService.GetText("code_yes");
            commonConfirm.cancleBtnLabel = localizationService.GetText("code_no");
            // The confirmation text shows the discounted price, and only confirming runs
            // BuyDiamondPackage.
            commonConfirm.descLabel = localizationService.GetText("code_buydiamondbag_text", priceDec);
            commonConfirm.titleLabel = "";
            commonConfirm.callback = () => {
                BuyDiamondPackage();
            };
            commonConfirm.state = COMMON_CONFIRM_TYPE.NORMAL;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        // 钻石足够且道具还有次数时执行购买: 添加道具，扣减钻石，更新购买次数
        void BuyDiamondPackage()
        {
            IRewardHelper rewardHelper = ModelInstance.Instance.rewardHelper;
            IUser user = ModelInstance.Instance.user;
            
            // 发放物品
            for (int i = 0; i < bagInfo.itemsRewardID.Count; i++)
            {
                // The same rule as in RefreshItem applies: ids of 0 or less are skipped, so only
                // real rewards are granted.
                int rewardID = bagInfo.itemsRewardID[i];
                if (rewardID > 0)
                    rewardHelper.AddRewardByID(rewardID);
            }
            // A failure while writing the analytics log is caught and logged, so it never stops
            // the diamond deduction and the count update that follow.
            try
            {
                var log = new Dictionary<string,string>();
                log["type"] = "diamond_package_shop";
                log["bag_id"] = bagInfo.bagID.ToString();
                log["price"] = bagInfo.priceDiscount.ToString();
                ModelInstance.Instance.pitayaService.pushLog(log);
            }
            catch(Exception)
            {
                Debug.LogError("diamond package shop log error");
            }
            // 扣除钻石-折扣后的价格
            user.HandleCurrency(-bagInfo.priceDiscount, false, "diamond_package_shop" + bagInfo.bagID);

            // The shop view sets onBuy, and it forwards the discounted price up to the mediator.
            if (onBuy != null)
            {
                onBuy(bagInfo.priceDiscount);
                Debug.LogError("!!!!!!!!!!!!!!!!!!"+bagInfo.priceDiscount);
            }
            

            // 增加道具购买次数
            if (user.diamondPackagesBuyIDs.ContainsKey(bagInfo.bagID))
                user.diamondPackagesBuyIDs[bagInfo.bagID] += 1;
            else
                user.diamondPackagesBuyIDs[bagInfo.bagID] = 1;

            // 重刷购买次数
            RefreshLimitBuyCount(bagInfo);
            // The user is saved after the count changes so that the new limit survives a restart.
            ModelInstance.Instance.saveUser.Dispatch(false);
        }
        
        // 检查钻石是否足够
        bool IsNotEnoughDimaond(int costDiamond)
        {
            // This compares against the discounted price read from the label; a balance exactly
            // equal to the price counts as enough.
            return ModelInstance.Instance.user.currency < costDiamond ? true : false;
        }

        // 检查购买次数是否足够
        bool IsNotEnoughBuyCount(int costBuyCount=1)
        {
            // 剩余道具次数
            int remainCnt = remainLimitBuyCount.text.ToInt();
            // remainCnt is parsed from the label, so it reflects the last RefreshLimitBuyCount;
            // the default cost of 1 means one purchase must be left.
            return remainCnt < costBuyCount ? true : false;
        }

        // 刷新道具购买次数
        void RefreshLimitBuyCount(DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo info)
        {
            IUser user = ModelInstance.Instance.user;

            // 最大可购买次数-已购买次数=剩余购买次数
            int buyCnt = 0;
            // A bag never bought has no entry in the dictionary, and TryGetValue then leaves
            // buyCnt at 0.
            user.diamondPackagesBuyIDs.TryGetValue(info.bagID, out buyCnt);
            // Example: a limit of 3 and 5 recorded purchases give -2, which is clamped to 0,
            // disables the button and shows the claimed panel; the upper bound only matters if a
            // stored count is negative.
            int remainCnt = info.limitBuyCount - buyCnt;
            // 矫正边界
            remainCnt = Mathf.Clamp(remainCnt, 0, info.limitBuyCount);
            remainLimitBuyCount.text = remainCnt.ToString();

            // 购买次数不足，按钮不可点击
            BoxCollider collider = buttonClickBuy.GetComponent<BoxCollider>();
            // The label must be written first, because IsNotEnoughBuyCount reads it back.
            if (IsNotEnoughBuyCount())
            {
                // Disabling the BoxCollider stops NGUI clicks on the button without hiding it.
                collider.enabled = false;
                // 已领取提示
                panelDisabledBuy.gameObject.SetActive(true);
            }
            else
            {
                collider.enabled = true;
                panelDisabledBuy.gameObject.SetActive(false);
            }
        }
    }

}
