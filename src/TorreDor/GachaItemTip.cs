/*
 * Fills a gacha item tip's name, theme and three score labels, and shows at most one avatar and
 * one arrow by toggling child objects; it hides itself on Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TorreDor {
	public class GachaItemTip : MonoBehaviour {
		public UILabel itemName;
		public UILabel itemTheme;
		public UILabel NLabel;
		public UILabel SLabel;
		public UILabel CLabel;
		public GameObject avatarNode;
		public GameObject[] arrows;
		public GameObject[] avatars;
		void Start() {
			gameObject.SetActive(false);
		}

		public void SetScoreUp(IList<string> scoreUp) {
			// With fewer than three scores, all three labels keep their old text.
			if (scoreUp.Count < 3) {
				return;
			}
			NLabel.text = scoreUp[0];
			SLabel.text = scoreUp[1];
			CLabel.text = scoreUp[2];
		}

		public void Set(string name, string theme) {
			itemName.text = name;
			itemTheme.text = theme;
		}

		public void SetAvatar(int avatar_id) {

			// Integer division gives a group number: ids from CHARACTER_NUM_LIMIT up to twice it
			// minus one select avatars[0], and smaller ids give -1, so every avatar is hidden.
			avatar_id = (avatar_id / CharacterConstants.CHARACTER_NUM_LIMIT) - 1;
			for (int a = 0; a < avatars.Length; a++) {
				avatars[a].SetActive(avatar_id == a);
			}
		}

		public void ShowArrow(int index) {
			// The index is one-based, so 1 shows arrows[0], and 0 or any value past the array
			// hides all arrows.
			index--;
			for (int a = 0; a < arrows.Length; a++) {
				arrows[a].SetActive(index == a);
			}
		}
	}
}
