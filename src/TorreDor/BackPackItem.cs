/*
 * Fills one inventory row's name, description, count and icon. For a time-limited entry, the
 * number passed in is read as an expiry timestamp in server seconds and shown as a countdown
 * instead of a count. Update redraws the countdown once per second; when it expires, the row hides
 * itself and invokes onTimeOut.
 */
using System;
using UnityEngine;

namespace TorreDor
{
	public class BackPackItem : MonoBehaviour
	{
		public UILabel nameLabel;

		public UILabel desLabel;

		public UILabel numLabel;

		public UILabel timeLabel;

		public UISprite iconSprite;

		public GameObject limitedIcon_1;

		public GameObject lableGE;

		private long timelong;

		private bool timeLimited;

		public Action onTimeOut;

		private float tick;

		public void Init(string icon, long num, string name, string desc, bool isTimeLimited = false)
		{
			nameLabel.text = name;
			desLabel.text = desc;
			numLabel.text = num.ToString();
			iconSprite.spriteName = icon;
			timeLimited = isTimeLimited;
			if (isTimeLimited)
			{
				// For time-limited items num is the expiry moment that GetTime compares with the
				// server clock.
				timelong = num;
				limitedIcon_1.SetActive(true);
				lableGE.SetActive(false);
				numLabel.gameObject.SetActive(false);
				timeLabel.text = GetTime();
				timeLabel.gameObject.SetActive(true);
			}
		}

		private void UpdateTimeLable()
		{
			timeLabel.text = GetTime();
		}

		private string GetTime()
		{
			string timeText = "";
			int secondsLeft = (int)(timelong - ModelInstance.Instance.pitayaService.GetCurrentServerTimestampSeconds());
			if (secondsLeft < 0)
			{
				secondsLeft = 0;
				base.gameObject.SetActive(false);
				if (onTimeOut != null)
				{
					onTimeOut();
				}
			}
			int days = secondsLeft / 86400;
			int hours = secondsLeft % 86400 / 3600;
			int minutes = secondsLeft % 3600 / 60;
			int seconds = secondsLeft % 60;
			// Shows the two largest units: 90061 s is 1:01:01 (days:hours:minutes), 3725 s is
			// 01:02, 125 s is 02:05.
			if (days > 0)
			{
				timeText = days + ":" + ((hours >= 10) ? hours.ToString() : ("0" + hours)) + ":" + ((minutes >= 10) ? minutes.ToString() : ("0" + minutes));
			}
			else if (hours > 0)
			{
				timeText = ((hours >= 10) ? hours.ToString() : ("0" + hours)) + ":" + ((minutes >= 10) ? minutes.ToString() : ("0" + minutes));
			}
			else
			{
				timeText = ((minutes >= 10) ? minutes.ToString() : ("0" + minutes)) + ":" + ((seconds >= 10) ? seconds.ToString() : ("0" + seconds));
			}
			return timeText;
		}

		private void Update()
		{
			if (timeLimited)
			{
				tick += Time.deltaTime;
				if (tick >= 1f)
				{
					// Subtracting instead of zeroing keeps the leftover fraction, so redraws stay
					// close to whole seconds.
					tick -= 1f;
					UpdateTimeLable();
				}
			}
		}
	}
}
