/*
 * The boost purchase popup: the mediator writes texts, icons, prices and the discount through
 * setter-only properties, and the buttons call the On handlers. Each handler asks LockUI first,
 * then starts a DelayInvoke coroutine with a 0.2 delay that raises onClose, onPurchase or
 * onAddCurrency. The two purchase buttons differ only in the count they pass, 1 or 3.
 */
using System;
using UnityEngine;

namespace TorreDor
{
	public class BoostPurchaseView : WireableView, IBoostPurchaseView
	{
		public UILabel titleLabel;
		public UILabel captionLabel;
		public UILabel itemNameLabel;
		public UILabel itemDescrLabel;
		public UISprite itemIcon;
		public UISprite infoIcon;
		public UILabel price1Label;
		public UILabel price3Label;
		public GameObject discountGroup;
		public UILabel discountLabel;
		public GameObject popup;

		public event Action onClose;
		public event Action<int> onPurchase;
		public event Action onAddCurrency;

		public string titleText {
			set { titleLabel.text = value; }
		}

		public string captionText {
			set { captionLabel.text = value; }
		}

		public string itemName {
			set { itemNameLabel.text = value; }
		}

		public string itemDescr {
			set { itemDescrLabel.text = value; }
		}

		public string iconName {
			set { itemIcon.spriteName = value; }
		}

		public string price1 {
			set { price1Label.text = value; }
		}

		public string price3 {
			set { price3Label.text = value; }
		}

		public bool showDiscount {
			set { NGUITools.SetActive(discountGroup, value); }
		}

		public string discountRate {
			set { discountLabel.text = value; }
		}

		public int infoIconIndex {
			// The sprite name is built from the index, so index 2 selects the sprite boost_info_2.
			set { infoIcon.spriteName = "boost_info_" + value; }
		}

		// The popup opens beside the boost button that was tapped.
		public void SetPos(int x, int y)
		{
			popup.transform.localPosition = new Vector3(x, y, 0f);
		}

		public void OnClose()
		{
			// When LockUI returns false, the tap is dropped and no event is scheduled.
			if(!LockUI(0.4f))
			{
				return;
			}
			StartCoroutine(DelayInvoke(onClose, 0.2f));
		}

		public void OnPurchase()
		{
			if(!LockUI(0.4f))
			{
				return;
			}
			StartCoroutine(DelayInvoke(() =>
			{
				onPurchase(1);
			}, 0.2f));
		}

		public void OnPurchaseThree()
		{
			if(!LockUI(0.4f))
			{
				return;
			}
			// This follows the same path as OnPurchase, but the handler receives 3, the count
			// priced by price3.
			StartCoroutine(DelayInvoke(() =>
			{
				onPurchase(3);
			}, 0.2f));
		}

		public void OnAddCurrency()
		{
			if(!LockUI(0.4f))
			{
				return;
			}
			StartCoroutine(DelayInvoke(onAddCurrency, 0.2f));
		}
	}
}
