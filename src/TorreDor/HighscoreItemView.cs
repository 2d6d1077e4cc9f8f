/*
 * Init copies a row's data into the labels and sprites, picks which send sprite applies, and
 * stores the id and send availability that the click handler later reads, so Init must run before
 * any click.
 */
using System;
using UnityEngine;
using Alsanor.NumberUtils;

namespace TorreDor
{
	class HighscoreItemView : MonoBehaviour
	{
		public UILabel nameLabel;
		public UILabel scoreLabel;
		public UILabel positionLabel;
		public UI2DSprite uiSprite;
		public UISprite lifeSendSprite;
		public UISprite energySendSprite;

		public event Action<string> onClick;

		string _facebookId;
		bool _sendAvailable;

		UISprite _sendSprite;

		public void Init(HighscoreItemData itemData, string thousandsSeparator)
		{
			// Index is zero-based, so index 0 shows "1".
			positionLabel.text = (itemData.index + 1).ToString();
			nameLabel.text = itemData.name;
			scoreLabel.text = NumberHelpers.FormatWithThousandsSeparator(itemData.score, thousandsSeparator);
			uiSprite.sprite2D = itemData.sprite;
			_facebookId = itemData.facebookId;
			_sendAvailable = itemData.sendAvailable;

			NGUITools.SetActive(lifeSendSprite.gameObject, itemData.sendType == HighscoreItemData.FacebookSendType.Life);
			NGUITools.SetActive(energySendSprite.gameObject, itemData.sendType == HighscoreItemData.FacebookSendType.Energy);

			// Reset so a reused row keeps no sprite from an earlier Init; any other send type
			// leaves it null and both sprites hidden.
			_sendSprite = null;
			switch (itemData.sendType)
			{
				case HighscoreItemData.FacebookSendType.Life:
					_sendSprite = lifeSendSprite;
					break;
				case HighscoreItemData.FacebookSendType.Energy:
					_sendSprite = energySendSprite;
					break;
			}

			if (_sendSprite != null)
			{
				var color = Color.white;
				if (!itemData.sendAvailable)
				{
					color.a = 0.5f;
				}
				_sendSprite.color = color;
			}
		}

		void OnClick()
		{
			// With no subscriber, the click is ignored and availability stays unchanged.
			if (onClick != null)
			{
				// disable send button
				if (_sendAvailable)
				{
					// Cleared before raising the event, so later clicks do nothing until Init runs
					// again.
					_sendAvailable = false;
					if (_sendSprite != null)
					{
						_sendSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
					}
					onClick(_facebookId);
				}
			}
		}
	}
}
