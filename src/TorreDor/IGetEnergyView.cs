/*
 * Get-energy view contract: cancel, ask-for, buy and video ad events, a title and next energy time
 * text, package list setup and video ad controls.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace TorreDor
{
	public interface IGetEnergyView : IWireableView, IMediatableView
	{
		event Action onCancel;
		event Action onAskFor;
		event Action<int> onBuyEnergy;
		string titleText { 
			get;
			set;
		}

		string nextEnergyTimeText { 
			set;
		}

		void Init(IList<EnergyPackage> list);

        event Action onVedioAdFinish;
        event Action onShowVedioAd;

        /// <summary>
        /// Takes the current and open dates plus a timesOut flag.
        /// </summary>
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut);
        void ConfirmShowVedioAd();
	}
}
