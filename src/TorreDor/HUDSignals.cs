/*
 * Declares the callback contracts that purchase flows and the shared confirmation dialog are
 * given. Each Buy…Environment interface carries only a completeHandler for its flow; the currency
 * one takes a bool argument. ICommonConfirm bundles the texts, icons, counts and two callbacks
 * that a confirm popup is filled from, plus Reset.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TorreDor
{
    /// <summary> 支付接入参数 </summary>
    public interface IBuyBoostsEnvironment
    {
        System.Action completeHandler { get; set; }
    }

    /// <summary> 支付接入参数 </summary>
    public interface IBuyLivesEnvironment
    {
        System.Action completeHandler { get; set; }
    }


    /// <summary> 支付接入参数 </summary>
    public interface IBuyCurrencyEnvironment
    {
        /// <summary>
        /// Unlike the other purchase environments, this handler takes a bool, so callers must
        /// supply an Action&lt;bool&gt;, not a plain Action.
        /// </summary>
        System.Action<bool> completeHandler { get; set; }
    }

    /// <summary> 支付接入参数 </summary>
    public interface IBuyEnergyEnvironment
    {
        System.Action completeHandler { get; set; }
    }

    public interface IBuyCoinEnvironment
    {
        System.Action completeHandler { get; set; }
    }

    public interface ICommonConfirm
    {
        string descLabel { get; set; }
        string btnLabel { get; set; }
        string cancleBtnLabel { get; set; }
        string titleLabel { get; set; }
        /// <summary>
        /// Two separate callbacks sit beside the two button labels: callback next to btnLabel,
        /// cancleCallBack next to cancleBtnLabel.
        /// </summary>
        Action callback { get; set; }
        Action cancleCallBack { get; set; }
        string icon { get; set; }
        string shopIcon { get; set; }
        string collectIconStr { get; set; }
        Sprite profile { get; set; }
        int num { get; set; }
        int state  { get; set; }
        void Reset();
        // 显示取消btn
        bool showCloseBtn { get; set; }
        bool isExist { get; set; }
        string imageTextureName { get; set; }

        /// <summary>
        /// Maps string keys to int counts.
        /// </summary>
        Dictionary<string, int> mailRewardIcons { get; set; }
    }
}
