/*
 * Shows a bonus-moves icon, waits DelayTime, then slides it in local space to the parent's origin,
 * and only then adds the moves to the round, clears the round lock, dispatches a UI refresh and
 * destroys itself. Init must be called first: it looks up the sprite and background child and sets
 * round.lockByAddMoves, which the coroutine clears at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class AddMovesFlyItemView : MonoBehaviour
	{
		public float AnimationSpeed = 25;
		public float DelayTime = 0.5f;
		public bool EnableBg = true;
		
		private UISprite icon;
		private GameObject bg;
		private Dictionary<int, string> iconsDic = new Dictionary<int, string>()
		{
			{1, "addMove_1"},
			{2, "addMove_2"},
			{3, "addMove_3"},
			{5, "addMove_5"}
		};

		/// <summary>
		/// The first child of this transform is taken as the background, so the prefab needs at
		/// least one child.
		/// </summary>
		public void Init(int moves, IRound round, UpdateGameUISignal updateGameUI)
		{
			icon = GetComponent<UISprite>();
			bg = transform.GetChild(0).gameObject;
			
			icon.enabled = false;
			bg.SetActive(false);
			// Only keys 1, 2, 3 and 5 exist; any other moves value throws here, before the round
			// is locked.
			icon.spriteName = iconsDic[moves];
			round.lockByAddMoves = true;
			
			StartCoroutine(AnimateItemFly(moves, transform, transform.localPosition, round, updateGameUI));
		}

		private IEnumerator AnimateItemFly(int moves, Transform item, Vector3 startPos, IRound round, UpdateGameUISignal updateGameUI)
		{
			yield return new WaitForSeconds(DelayTime);
			icon.enabled = true;
			if (EnableBg)
			{
				bg.SetActive(true);
			}
			
			// 判断是否需要飞
			while (Vector3.Distance(startPos, Vector3.zero) > 0.2f)
			{
				// Each fixed step moves AnimationSpeed local units; from (100,0,0) at 25 it lands
				// on zero after 4 steps.
				startPos = Vector3.MoveTowards(startPos, Vector3.zero, AnimationSpeed);
				item.localPosition = startPos;
				yield return new WaitForFixedUpdate();
			}
			
			// The round gains its moves only after the flight ends.
			round.maxMoves += moves;
			round.lockByAddMoves = false;
			updateGameUI.Dispatch();
			Destroy(gameObject);
		}
	}
}
