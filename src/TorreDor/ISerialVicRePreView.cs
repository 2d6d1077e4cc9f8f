/*
 * Serial victory preview filled from reward and box config lists plus an IBuffDic, raising onClose
 * and accepting OnEsc.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface ISerialVicRePreView : IWireableView, IMediatableView
    {
        event Action onClose;        
        void OnEsc();

        void InitItems(ISerialVictoryRewardConfigList rewardList,ISerialVictoryBoxConfigList boxList ,IBuffDic buffDic);
    } 
}
