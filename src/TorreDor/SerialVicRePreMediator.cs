/*
 * Mediates the serial victory reward preview screen. On refresh it redraws the view and passes it
 * the reward and box config lists and the buff dictionary to build its items. The view's close
 * event becomes this screen's "!Close" dispatch.
 */
using UnityEngine;
using Pitaya.Services;

namespace TorreDor
{
    public class SerialVicRePreMediator : ManagedMediator<ISerialVicRePreView>
    {
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public IActivityConfig activity { get; set; }
        [Inject] public ISerialVictoryRewardConfigList serialVictoryRewardConfigList { get; set; }
        [Inject] public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }
        [Inject] public ISerialVictoryBoxConfigList serialVictoryBoxConfigList { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }

        protected override void WireUp()
        {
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
            // Unlike the box preview, no mail or reward dictionaries are passed here.
            view.InitItems(serialVictoryRewardConfigList, serialVictoryBoxConfigList, buffDic);
        }

        void OnClose()
        {
            managedViewEvent.Dispatch(_screenId + "!Close");
        }

    }
}
