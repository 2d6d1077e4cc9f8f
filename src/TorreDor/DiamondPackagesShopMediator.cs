/*
 * Fills the diamond package shop screen and reports purchases. RefreshView clears the old entries
 * and clones one item view per configured package, filling and parenting each one. It then
 * repositions the grid, shows the end time, and enables scrolling only for more than four
 * packages. A purchase bubbles up from its item through the view's onItemBuy event to OnItemBuy,
 * which turns the paid price into a diamond-spending mission check. Close and Esc both dispatch a
 * cancel event.
 */
using System;
using System.Collections.Generic;


namespace TorreDor
{
    /*
     * 钻石礼包限时商店
     */
    public class DiamondPackagesShopMediator : ManagedMediator<IDiamondPackagesShopView>
    {
        [Inject]
        public IUser user { get; set; }
        // 钻石礼包限时商店配置表
        [Inject]
        public IDiamondPackagesShopConfig diamondPackagesShopConfig { get; set; }
        // 从活动配置表获取结束时间
        [Inject]
        public IActivityConfig acitivtyConfigService { get; set; }
        // 记录购买点击的价格用于检查
        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }
        
        protected override void WireUp()
        {
            view.onClickCloseCallBack += OnClickClose;
            // This must be paired with the removal in TearDown so the view stops calling a
            // released mediator.
            view.onItemBuy += this.OnItemBuy;
        }
        
        protected override void OnEsc()
        {
            base.OnEsc();
            OnClickClose();
        }

        protected override void TearDown()
        {
            view.onClickCloseCallBack -= OnClickClose;
            view.onItemBuy -= this.OnItemBuy;
        }
        
        public void OnItemBuy(int price){
            // price is the discounted amount from the item, wrapped as a COST_DIAMOND mission
            // value for the pay-check signal.
            MissionVO missionVO = new MissionVO(MissionType.COST_DIAMOND, 0, price, false);
            payCheckMissionDone.Dispatch(missionVO);
        }
        
        public override void RefreshView()
        {
            // 获取钻石礼包配置表
            IList<DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo> diamondPackagesShopInfos
                   = diamondPackagesShopConfig.GetAllDiamondPackages();
            
            // Clearing first detaches the old items' onBuy callbacks and removes them, so repeated
            // refreshes don't stack duplicate entries.
            view.ClearShopItem();
            
            // 刷新道具条目
            for (int i = 0; i < diamondPackagesShopInfos.Count; i++)
            {
                DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo bagInfo = diamondPackagesShopInfos[i];
                DiamondPackagesShopItemView itemView = view.GetShopItemClone();
                // RefreshItem runs before AddShopItem, so each item has its labels and config
                // before it is parented into the grid.
                itemView.RefreshItem(bagInfo);
                view.AddShopItem(itemView);
            }
            view.RefreshGridLayout();

            // 刷新结束时间
            DateTime dt = acitivtyConfigService.diamondPackagesShopEndTime;
            // 格式化
            string formatTime = localizationService.GetText("code_imitedtime_text", 
                                                            dt.Month.ToString("00")
                                                            , dt.Day.ToString("00")
                                                            , dt.Hour.ToString("00")
                                                            + ":"
                                                            + dt.Minute.ToString("00")
                                                            );
            // Month, day and "hour:minute" are each zero-padded to two digits and passed as three
            // arguments, so 5 March at 9:05 gives "03", "05" and "09:05".
            view.RefreshEndTime(formatTime);
            
            // 设置是否可裁切
            view.SetScrollViewEnabled(diamondPackagesShopInfos.Count > 4 ? true : false);
        }
        
        // 点击X
        public void OnClickClose()
        {
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
