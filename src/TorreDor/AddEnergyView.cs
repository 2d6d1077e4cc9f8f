/*
 * The energy shop dialog (the top bar's energy button): one row per energy package, copied from a
 * hidden template row, showing the energy gained (or the unlimited-energy time) and the diamond
 * price; while an energy discount runs the discount packages are listed instead. A row's buy button
 * calls OnBuyEnergy with the row's index, which raises onBuyEnergy. The ask-friends row shows the
 * energy a friend's gift brings and raises onAskFriends, the auto-refill label the energy that comes
 * back by itself each refill interval; close raises onClose. The video ad button
 * (as on the get-energy popup) raises onShowVedioAd; its countdown is kept up to date while the
 * dialog is up, and a finished video raises onVedioAdFinish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AddEnergyView : WireableView, IAddEnergyView
    {
        public event Action onClose;
        public event Action<int> onBuyEnergy;
        public event Action onAskFriends;
        public event Action onVedioAdFinish;
        public event Action onShowVedioAd;

        public UILabel titleLabel;
        public UIGrid grid;

        /// <summary>
        /// The row copied for each package; kept hidden itself.
        /// </summary>
        public UILabel itemTemplate;

        public UILabel askFriendsLabel;
        public UILabel autoRefillLabel;

        public Collider vedioAdCollider;
        public UISprite vedioAdSprite;
        public UILabel vedioAdCD;
        public UILabel vedioAdOK;

        private DateTime _lastRefreshDate;
        private DateTime _nextOpenDate;
        private float _lastRefreshGameTime;
        private bool _countdownQueued;

        public string titleText
        {
            set { titleLabel.text = value; }
        }

        public void UpdateEnergyPackages(IList<EnergyPackage> packages, IList<EnergyPackage> discountPackages, int facebookRequestEnergyAmout, int energyAutoRefillAmount, ILocalizationService localization, bool isDiscount)
        {
            NGUITools.SetActive(itemTemplate.gameObject, false);
            ClearGrid();
            foreach (EnergyPackage package in isDiscount ? discountPackages : packages)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
                NGUITools.SetActive(go, true);
                string gained = package.infiniteTime > 0 ? package.amountGained + localization.GetText("shop_infinite_energy_new")
                    : package.amountGained + localization.GetText("shop_number");
                go.GetComponent<UILabel>().text = gained + " : " + package.price;
            }
            grid.Reposition();
            askFriendsLabel.text = localization.GetText("ui_addenergy_askfriends_text") + " +" + facebookRequestEnergyAmout;
            autoRefillLabel.text = "+" + energyAutoRefillAmount;
        }

        private void ClearGrid()
        {
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = grid.transform.GetChild(i);
                if (child != itemTemplate.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public void OnBuyEnergy(int index)
        {
            if (LockUI() && onBuyEnergy != null)
            {
                onBuyEnergy(index);
            }
        }

        public void OnAskFriends()
        {
            if (LockUI() && onAskFriends != null)
            {
                onAskFriends();
            }
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }

        public void OnPlayAd()
        {
            if (LockUI() && onShowVedioAd != null)
            {
                onShowVedioAd();
            }
        }

        private void OnEnable()
        {
            if (AdService.Instance != null)
            {
                AdService.Instance.onFinishVedio += OnVedioAdFinish;
            }
        }

        private void OnDisable()
        {
            if (AdService.Instance != null)
            {
                AdService.Instance.onFinishVedio -= OnVedioAdFinish;
            }
        }

        private void OnVedioAdFinish()
        {
            if (onVedioAdFinish != null)
            {
                onVedioAdFinish();
            }
        }

        /// <summary>
        /// The ad button while the confirmed video starts: off until the mediator sets its state.
        /// </summary>
        public void ConfirmShowVedioAd()
        {
            vedioAdCollider.enabled = false;
        }

        public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut)
        {
            _lastRefreshGameTime = Time.realtimeSinceStartup;
            _lastRefreshDate = nowDate;
            _nextOpenDate = openDate;
            if (timesOut)
            {
                vedioAdOK.text = ModelInstance.Instance.localizationService.GetText("cm_end");
                vedioAdCollider.enabled = false;
                vedioAdOK.gameObject.SetActive(true);
                vedioAdCD.gameObject.SetActive(false);
                return;
            }
            vedioAdOK.text = ModelInstance.Instance.localizationService.GetText("ad_lessenergy_desc");
            ShowVedioCD(nowDate);
        }

        private void ShowVedioCD(DateTime nowDate)
        {
            bool open = nowDate >= _nextOpenDate;
            vedioAdCD.gameObject.SetActive(!open);
            vedioAdOK.gameObject.SetActive(open);
            vedioAdCollider.enabled = open;
            vedioAdSprite.color = new Color(1, 1, 1, open ? 1 : 0.6f);
            if (!open)
            {
                TimeSpan span = (_nextOpenDate - nowDate).Add(new TimeSpan(0, 1, 0));
                vedioAdCD.text = span.Hours + ":" + (span.Minutes < 10 ? "0" + span.Minutes : span.Minutes.ToString());
                if (!_countdownQueued)
                {
                    _countdownQueued = true;
                    Loom.QueueOnMainThread(UpdateVedioCD, 60);
                }
            }
        }

        /// <summary>
        /// Once a minute while the countdown shows (one queued call at a time, however often the
        /// mediator sets the state).
        /// </summary>
        private void UpdateVedioCD()
        {
            _countdownQueued = false;
            if (this && gameObject.activeInHierarchy && vedioAdCD.gameObject.activeSelf)
            {
                ShowVedioCD(_lastRefreshDate.AddSeconds(Time.realtimeSinceStartup - _lastRefreshGameTime));
            }
        }
    }
}
