/*
 * Effect view that shows its effect prefab only when the init options contain the
 * "changetBombType_showRound" key, and hides it otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
	/// <summary>
	/// 改变类型圈炸弹的效果
	/// </summary>
	public class ChangeTypeRoundBombEffectView : EffectView {
		public GameObject effectPrefab;
		public override void Init (IDictionary<string, object> options)
		{
			if (!options.ContainsKey("changetBombType_showRound")) {
				effectPrefab.SetActive(false);
				return;
			}
			effectPrefab.SetActive(true);
		}
	}
}
