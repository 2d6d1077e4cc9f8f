/*
 * Drives the energy purchase popup. Each button handler first asks LockUI for a 0.4 lock, then
 * raises cancel, ask-for or buy after a 0.2 delay; buy passes 1 or 2, the same entries whose
 * prices Init shows. A rewarded video button is shown as ended, available or counting down.
 * SetVedioAdActive records a reference date together with the real time, and UpdateVedioCD, queued
 * every 60 through Loom, works out the current date from the time elapsed since then. Ad
 * completion from AdService is forwarded only while the view is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class GetEnergyView : WireableView, IGetEnergyView
	{
		public UILabel nextEnergyTimeLabel;
		public UILabel priceLabel;
		public UILabel priceBigLabel;
		public Collider vedioAdCollider;
		public UILabel vedioAdCD;
		public UILabel vedioAdOK;
		
		public event Action onCancel;
		public event Action onAskFor;
		public event Action<int> onBuyEnergy;

		public string titleText {
			get;
			set;
		}

		public string nextEnergyTimeText {
			set {
				if( nextEnergyTimeLabel != null ) {
					nextEnergyTimeLabel.text = value;
				}
			}
		}
		
		public void OnCancel()
		{
			// When LockUI returns false the click is ignored.
			if(!LockUI(0.4f))
			{
				return;
			}
			StartCoroutine(DelayInvoke(onCancel, 0.2f));
		}
		
		public void OnAskFor()
		{
			if(!LockUI(0.4f))
			{
				return;
			}
			StartCoroutine(DelayInvoke(onAskFor, 0.2f));
		}

		public void Init(IList<EnergyPackage> list)
		{
			// Reads list entries 1 and 2, so the list needs at least three packages; entry 0 is
			// not shown here.
			priceLabel.text = list[1].price.ToString();
			priceBigLabel.text = list[2].price.ToString();
		}

		public void OnBuyEnergy()
		{

			if(!LockUI(0.4f))
			{
				return;
			}

			StartCoroutine(DelayInvoke(() =>
			{
				onBuyEnergy(1);
			}, 0.2f));
		}

		public void OnBuyEnergyBig()
		{
			if(!LockUI(0.4f))
			{
				return;
			}
			
			StartCoroutine(DelayInvoke(() =>
			{
				onBuyEnergy(2);
			}, 0.2f));
		}

		public event Action onVedioAdFinish;
		public event Action onShowVedioAd;

		private void OnEnable()
		{
			// OnDisable removes the same handler, so ad completion only reaches a view that is
			// enabled.
			if (AdService.Instance != null)
			{
				AdService.Instance.onFinishVedio += HandleVedioAdFinish;
			}
		}

		 private void OnDisable()
		{
			 if (AdService.Instance != null)
			{
				AdService.Instance.onFinishVedio -= HandleVedioAdFinish;
			}
		}

		private void HandleVedioAdFinish()
		{
			if (onVedioAdFinish != null)
			{
				onVedioAdFinish();
			}
		}

		private DateTime _lastRefreshDate;
		private DateTime _nextOpenDate;
		private float _lastRefreshGameTime;
		
		public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut)
		{
			// Storing the real time with nowDate lets UpdateVedioCD estimate the date later
			// without another date source.
			_lastRefreshGameTime = Time.realtimeSinceStartup;
			_lastRefreshDate = nowDate;
			_nextOpenDate = openDate;
			// Once the daily limit is reached the button stays disabled with the end text, and no
			// countdown is queued.
			if (timesOut)
			{
				vedioAdOK.text = ModelInstance.Instance.localizationService.GetText("cm_end");
				vedioAdCollider.enabled = false;
				vedioAdOK.gameObject.SetActive(true);
				vedioAdCD.gameObject.SetActive(false);
				return;
			}
			vedioAdOK.text = ModelInstance.Instance.localizationService.GetText("ad_lessenergy_desc");
			if (nowDate >= openDate)
			{
				vedioAdCD.gameObject.SetActive(false);
				vedioAdOK.gameObject.SetActive(true);
				vedioAdCollider.enabled = true;
				vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
				return;
			}
			vedioAdCD.gameObject.SetActive(true);
			vedioAdOK.gameObject.SetActive(false);
			// The remaining time plus one minute is shown as hours:minutes; for 1h 5m 30s left,
			// 1:06:30 gives "1:06", and 20s left gives "0:01". Days are not shown.
			var span = openDate - nowDate;
			var add1minits = new TimeSpan(0, 1, 0);
			span = span.Add(add1minits);
			var second = span.Minutes < 10 ? "0" + span.Minutes : span.Minutes.ToString();
			vedioAdCD.text = span.Hours + ":" + second;
			// Each pass queues the next check only while the countdown is still running.
			Loom.QueueOnMainThread(UpdateVedioCD, 60);
			vedioAdCollider.enabled = false;
			vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 0.6f);
		}

		private void UpdateVedioCD()
		{
			try
			{
				// Checks only while the view is active; if it is not, nothing is requeued and the
				// chain stops.
				if (gameObject != null && gameObject.activeInHierarchy)
				{
					// With a refresh at real time 100 and date T, a check at real time 160 gives T
					// plus 60 seconds.
					var nowDate = _lastRefreshDate.AddSeconds(Time.realtimeSinceStartup - _lastRefreshGameTime);
					if (nowDate >= _nextOpenDate)
					{
						vedioAdCD.gameObject.SetActive(false);
						vedioAdOK.gameObject.SetActive(true);
						vedioAdCollider.enabled = true;
						vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
					}
					else
					{
						vedioAdCD.gameObject.SetActive(true);
						vedioAdOK.gameObject.SetActive(false);
						var span = _nextOpenDate - nowDate;
						var add1minits = new TimeSpan(0, 1, 0);
						span = span.Add(add1minits);
						var second = span.Minutes < 10 ? "0" + span.Minutes : span.Minutes.ToString();
						vedioAdCD.text = span.Hours + ":" + second;
						Loom.QueueOnMainThread(UpdateVedioCD, 60);
						vedioAdCollider.enabled = false;
						// While counting down here the button is disabled and dimmed to alpha 0.4.
						vedioAdCollider.GetComponent<UISprite>().color = new Color(1, 1, 1, 0.4f);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void ConfirmShowVedioAd()
		{
		}

		public void SetAdBtnState()
		{
		}

		public void OnPlayAd()
		{
			// Forwards the tap only if something has subscribed to onShowVedioAd.
			if (onShowVedioAd != null) onShowVedioAd();
		}
	}
}
