/*
 * The top bar of the map screens: coin, currency and lives or energy with their add buttons, the
 * next-life countdown and the settings button. The mediator sets the values and calls Refresh,
 * which draws them; RefreshCoin and RefreshCurrency draw a new balance at once. SetActivity shows
 * the sale tags of the add buttons while a discount runs. The button handlers raise the events.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AppHUDView : WireableView, IAppHUDView
    {
        public event Action onAddCurrency;
        public event Action onAddEnergy;
        public event Action onAddCoin;
        public event Action onSetting;
        public event Action onStartTestLevel;

        public UILabel coinLabel;
        public UILabel currencyLabel;
        public UILabel livesLabel;
        public UILabel energyLabel;
        public UILabel nextLiveAtLabel;

        /// <summary>
        /// Lives and energy share the bar; SetUseEnergy shows one of the two groups.
        /// </summary>
        public GameObject livesGroup;
        public GameObject energyGroup;

        public GameObject coinSaleTag;
        public GameObject currencySaleTag;
        public GameObject energySaleTag;

        public GameObject settingButton;

        /// <summary>
        /// The add buttons and the bar's panel: the shop dialogs switch the add buttons and the setting button off while
        /// they are up and raise the panel over theirs (UIState.addSprite, which the bar joins when it is made).
        /// </summary>
        public GameObject addCoinButton;
        public GameObject addCurrencyButton;
        public GameObject addEnergyButton;
        public UIPanel panel;

        private string _coinText = "";
        private string _currencyText = "";
        private string _nextLiveAtText = "";
        private string _energy = "";
        private int _lives;

        public string nextLiveAtText
        {
            set { _nextLiveAtText = value; }
        }

        public string currencyText
        {
            set { _currencyText = value; }
        }

        public string coinText
        {
            set { _coinText = value; }
        }

        public int lives
        {
            set { _lives = value; }
        }

        public string energy
        {
            set { _energy = value; }
        }

        protected override void Start()
        {
            base.Start();
            UIState.ShopAddSprite addSprite = ModelInstance.Instance.uIState.addSprite;
            addSprite.coin = addCoinButton;
            addSprite.currency = addCurrencyButton;
            addSprite.energy = addEnergyButton;
            addSprite.settings = settingButton;
            addSprite.appHudPanel = panel;
        }

        public override void Refresh()
        {
            RefreshLabel();
        }

        /// <summary>
        /// Draws the values last set.
        /// </summary>
        public void RefreshLabel()
        {
            coinLabel.text = _coinText;
            currencyLabel.text = _currencyText;
            livesLabel.text = _lives.ToString();
            energyLabel.text = _energy;
            nextLiveAtLabel.text = _nextLiveAtText;
        }

        public void RefreshCoin(int coin)
        {
            _coinText = coin.ToString();
            coinLabel.text = _coinText;
        }

        public void RefreshCurrency(int currency)
        {
            _currencyText = currency.ToString();
            currencyLabel.text = _currencyText;
        }

        public void SetUseEnergy(bool useEnergy)
        {
            NGUITools.SetActive(livesGroup, !useEnergy);
            NGUITools.SetActive(energyGroup, useEnergy);
        }

        public void SetActivity(IActivityConfig activity)
        {
            NGUITools.SetActive(coinSaleTag, activity.discountCoin);
            NGUITools.SetActive(currencySaleTag, activity.discountCurrency);
            NGUITools.SetActive(energySaleTag, activity.discountEnergy);
        }

        public void ShowSetting(bool show)
        {
            NGUITools.SetActive(settingButton, show);
        }

        public void OnAddCurrency()
        {
            Raise(onAddCurrency);
        }

        public void OnAddEnergy()
        {
            Raise(onAddEnergy);
        }

        public void OnAddCoin()
        {
            Raise(onAddCoin);
        }

        public void OnSetting()
        {
            Raise(onSetting);
        }

        public void OnStartTestLevel()
        {
            Raise(onStartTestLevel);
        }

        private void Raise(Action action)
        {
            if (LockUI() && action != null)
            {
                action();
            }
        }
    }
}
