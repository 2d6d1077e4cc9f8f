/*
 * A tab that always shows its half sprite, tinted according to the open state. It reveals the
 * clear marker when cleared, and SetToggle swaps the half sprite for the full object only while
 * the tab is open.
 */
using UnityEngine;

namespace TorreDor
{
	public class MiniLevelTab : MonoBehaviour
	{
		public const int STATE_OFF = -1;
		public const int STATE_ON = 0;
		public const int STATE_CLEAR = 1;
		/// <summary>
		/// STATE_SELECTED has the same value as STATE_CLEAR, so passing it to SetState takes the
		/// clear branch.
		/// </summary>
		public const int STATE_SELECTED = 1;
		public const int STATE_UNSELECTED = 2;
		[HideInInspector]
		public int openState = STATE_OFF;
		[HideInInspector]
		public int selectState = STATE_OFF;
		public int avatarType;
		public UISprite half;
		public GameObject full;
		public GameObject clear;

		public void SetState (int on_off)
		{
			openState = on_off;

			switch (openState) {
			case	STATE_ON:
				half.gameObject.SetActive (true);
				// Open is full white, closed is grey at half brightness, and cleared is white at
				// half alpha with the clear object shown.
				half.color = new Color (1f, 1f, 1f);
				full.SetActive (false);
				clear.SetActive (false);
				break;
			case STATE_OFF:
				half.gameObject.SetActive (true);
				half.color = new Color (0.5f, 0.5f, 0.5f);
				full.SetActive (false);
				clear.SetActive (false);
				break;
			case	STATE_CLEAR:
				half.gameObject.SetActive (true);
				half.color = new Color (1f, 1f, 1f, 0.5f);
				full.SetActive (false);
				clear.SetActive (true);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Does nothing unless openState is STATE_ON, so closed or cleared tabs never show the full
		/// object.
		/// </summary>
		public void SetToggle (bool value)
		{
			if (openState == STATE_ON) {
				full.SetActive (value);
				half.gameObject.SetActive (!value);
			}

		}

		public void SetData (string spriteName, int stars, int miniIDParm)
		{
			
		}

	}
}
