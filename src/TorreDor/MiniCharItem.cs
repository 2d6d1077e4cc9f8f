/*
 * Shows one progress slot of a mini-level run by switching its clear, fight and no child objects,
 * and sometimes a standby animation, according to an integer state. MiniLevelView and
 * MiniVictoryView call SetState on each slot.
 */
using UnityEngine;

namespace TorreDor
{
	public class MiniCharItem : MonoBehaviour
	{
		public const int STATE_NO = -1;
		public const int STATE_GETTING = 0;
		public const int STATE_GOT = 1;
		public const int STATE_SELECT = 2;

		public GameObject clear;
		public GameObject fight;
		public GameObject no;
		public Animation buttonStandByAni;
		[HideInInspector]
		public int minID = -1;
		public int state = -1;
		public void SetState(int value)
		{
			this.state = value;
			switch (value) {
			case STATE_NO:
				clear.SetActive (false);
				fight.SetActive (false);
				no.SetActive (true);
				if (buttonStandByAni != null)
					buttonStandByAni.enabled = false;
				break;
			case STATE_GETTING:
				clear.SetActive (false);
				fight.SetActive (true);
				no.SetActive (false);
				if (buttonStandByAni != null)
					buttonStandByAni.enabled = true;
				break;
			// STATE_SELECT looks like STATE_GETTING but leaves the standby animation's enabled
			// flag as it was.
			case STATE_SELECT:
				clear.SetActive (false);
				fight.SetActive (true);
				no.SetActive (false);
				break;
			case STATE_GOT:
				clear.SetActive (true);
				fight.SetActive (false);
				no.SetActive (false);
				if (buttonStandByAni != null)
					buttonStandByAni.enabled = false;
				break;
			// Any other value is still stored in state, but no object changes.
			default:
				break;
			}
			
		}

	}
}
