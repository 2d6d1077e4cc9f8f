/*
 * Mediates the serial victory box preview screen. On refresh it redraws the view, then hands it
 * the reward and box config lists plus the buff, mail and reward dictionaries to build its items.
 * The view's close event becomes this screen's "!Close" dispatch.
 */
using UnityEngine;
using calmefen;
using calmefen.Base;

namespace TorreDor
{
    public class SerialVicBoxPreMediator : ManagedMediator<ISerialVicBoxPreView>
    {
        [Inject] public ISerialVictoryRewardConfigList serialVictoryRewardConfigList { get; set; }
        [Inject] public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }
        [Inject] public ISerialVictoryBoxConfigList serialVictoryBoxConfigList { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }
        [Inject] public ILocalMailDic mailDic { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }

        protected override void WireUp()
        {
            // The onClose subscription is removed in TearDown, keeping the pair balanced.
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Esc first runs the base handling, then lets the view react to it.
            view.OnEsc();
        }

        public override void RefreshView()
        {
            view.Refresh();
            view.InitItems(serialVictoryRewardConfigList,serialVictoryBoxConfigList, buffDic, mailDic, rewardDic);
        }

        void OnClose()
        {
            managedViewEvent.Dispatch(_screenId + "!Close");
        }

    }
}
