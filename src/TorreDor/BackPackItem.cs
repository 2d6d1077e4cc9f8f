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
			string text = "";
			int num = (int)(timelong - ModelInstance.Instance.pitayaService.GetCurrentServerTimestampSeconds());
			if (num < 0)
			{
				num = 0;
				base.gameObject.SetActive(false);
				if (onTimeOut != null)
				{
					onTimeOut();
				}
			}
			int num2 = num / 86400;
			int num3 = num % 86400 / 3600;
			int num4 = num % 3600 / 60;
			int num5 = num % 60;
			if (num2 > 0)
			{
				text = num2 + ":" + ((num3 >= 10) ? num3.ToString() : ("0" + num3)) + ":" + ((num4 >= 10) ? num4.ToString() : ("0" + num4));
			}
			else if (num3 > 0)
			{
				text = ((num3 >= 10) ? num3.ToString() : ("0" + num3)) + ":" + ((num4 >= 10) ? num4.ToString() : ("0" + num4));
			}
			else
			{
				text = ((num4 >= 10) ? num4.ToString() : ("0" + num4)) + ":" + ((num5 >= 10) ? num5.ToString() : ("0" + num5));
			}
			return text;
		}

		private void Update()
		{
			if (timeLimited)
			{
				tick += Time.deltaTime;
				if (tick >= 1f)
				{
					tick -= 1f;
					UpdateTimeLable();
				}
			}
		}
	}
}
