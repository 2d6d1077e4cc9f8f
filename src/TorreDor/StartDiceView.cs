/*
 * Plays the lucky-bonus reveal. Refresh shows the dice panel and loads a GAF animation prefab
 * chosen by the first-time flag and the item rarity. SetDiceResult fills in the item icon, name
 * and rarity background. It then either shows the result panel directly or starts two coroutines:
 * one plays the animation and the item effect, and the other later triggers the result panel's
 * Show animation. Each time the animation stops it jumps back to a fixed frame, so part of it
 * repeats. The mediator must set bonusItem, isFirstTime and audioService before calling Refresh.
 */
using UnityEngine;
using System.Collections;
using System;
using Alsanor.Lambda;

namespace TorreDor
{
    public class StartDiceView : WireableView, IStartDiceView
    {
		private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
		private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";

		public Custem_Level_Item bonusItem { private get; set; }
		public bool isFirstTime { private get; set; }
		public IAudioService audioService { private get; set; }

        public GameObject dice;

		public UISprite item_sprite_m;
		public UISprite item_sprite;
		
        public GameObject result;

		public UILabel item_name;
		
		public UISprite item_bg;
		public GAF.Core.GAFMovieClip movie;

		public event Action StartDice;
		public event Action onCancel;

		public override void Refresh ()
		{
			result.gameObject.SetActive (false);
			dice.gameObject.SetActive (true);
			// Restores the dice panel's scale and tint before the new reveal.
			ResetState(dice);
			LoadAnimRes(bonusItem.rare);
		}

		/// <summary>
		/// The prefab suffix comes from the flags and rarity: first time always uses "first";
		/// otherwise rarity 3 gives "premium_silver", above 3 "premium_gold", and anything lower
		/// "normal". Example: rare 5, not first time, loads RundamBonus_premium_gold.
		/// </summary>
		private void LoadAnimRes(int bonusRare)
		{
			string animType = "normal";
			if (isFirstTime)
			{
				animType = "first";
			}
			else
			{
				if (bonusRare == 3)
				{
					animType = "premium_silver";
				}
				else if (bonusRare > 3)
				{
					animType = "premium_gold";
				}
			}

			var animation_prefab = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/LuckyBonus/RundamBonus_" + animType) as GameObject;
			if (animation_prefab == null)
				return;
			var animation_instance = UnityEngine.Object.Instantiate(animation_prefab);
			if (animation_instance == null)
				return;

			var animation_transform = animation_instance.transform;
			animation_transform.parent = this.transform;
			this.movie = animation_instance.GetComponent<GAF.Core.GAFMovieClip>();
			// An instance without a GAFMovieClip is destroyed, and movie is left null, so
			// UnloadBonusAnim will skip it.
			if (this.movie == null)
			{
				UnityEngine.Object.Destroy(animation_instance);
				return;
			}

			// Autoplay is off, so the clip only starts when PlayMovie calls gotoAndPlay.
			this.movie.settings.playAutomatically = false;

			animation_transform.localScale = Vector3.one;
			animation_transform.localPosition = new Vector3(-465, 550);
		}
		
		private void ResetMovie()
		{
			UnloadBonusAnim();
			item_sprite_m.gameObject.SetActive(false);
		}

		/// <summary>
		/// Timeline: wait 1 s, play the bonus sound, wait 0.5 s, hook the stop handler and start
		/// the clip, then wait 19 s (first time) or 0.3 s before rewinding and playing the item
		/// sprite's dice_item animation. This relies on LoadAnimRes having set movie.
		/// </summary>
		IEnumerator PlayMovie()
		{
			yield return new WaitForSeconds(1f);
			audioService.Play(AudioId.LuckyBonus, true);
			yield return new WaitForSeconds(0.5f);
			this.movie.on_stop_play += Replay;
			this.movie.gameObject.SetActive(true);
			this.movie.gotoAndPlay(1);
			if(isFirstTime)
				yield return new WaitForSeconds(19f);
			else
				yield return new WaitForSeconds(0.3f);
		
			item_sprite_m.gameObject.SetActive(true);
			item_sprite_m.GetComponent<Animation>()["dice_item"].time = 0f;
			item_sprite_m.GetComponent<Animation>().Play();
		}

		/// <summary>
		/// Each time the clip stops it restarts from frame 405 (first time) or frame 21. The
		/// opening frames therefore play once and the remainder repeats.
		/// </summary>
		private void Replay(GAFInternal.Core.IGAFMovieClip mc_param)
		{
			if(isFirstTime)
				movie.gotoAndPlay(405);
			else			
				movie.gotoAndPlay(21);
		}
		
		public override void Remove ()
		{
			ResetMovie ();
		}

		public void OnStart ()
		{
			StartDice();
		}
		
		public void OnCancel ()
		{
			onCancel();
		}

		public void SetDiceResult (Custem_Level_Item item)
		{
			SetDiceResult (item, true);
		}

		/// <summary>
		/// Clears movie after removing it, so a second call does nothing.
		/// </summary>
		private void UnloadBonusAnim()
		{
			if (this.movie != null)
			{
				ResourcesReloadManager.RemoveAllGafMovies(this.movie.gameObject);
				this.movie = null;
				ResourcesReloadManager.Instance.ClearGAF();
			}
		}

        public void SetDiceResult(Custem_Level_Item item, bool anim)
        {
			// If the result panel is already active, or anim is false, the result is shown at once
			// with no animation. The one-argument overload always passes true.
			if (result.gameObject.activeSelf || !anim)
			{
				result.gameObject.SetActive (true);
				dice.gameObject.SetActive (false);
			}
			else
			{
				StartCoroutine (PlayMovie());
				StartCoroutine (SwitchWindow(null, result));
			}

			item_sprite_m.spriteName = item.item_icon;
			item_sprite.spriteName = item.item_icon;
			item_sprite.MakePixelPerfect();
			item_name.text = item.item_name;
			// Uses the same thresholds as LoadAnimRes: rarity 3 gets the silver background, above
			// 3 gold, anything else normal.
			if(item.rare == 3)
				item_bg.spriteName = "rare_s";
			else if(item.rare > 3)
				item_bg.spriteName = "rare_g";
			else
				item_bg.spriteName = "rare_n";
		}

		void Close ()
        {
			onCancel ();
		}

		/// <summary>
		/// Waits 21 s (first time) or 2.3 s before triggering Show on newOne. A non-null oldOne is
		/// hidden first, with a 0.3 s gap; SetDiceResult passes null, so only Show runs.
		/// </summary>
		IEnumerator SwitchWindow(GameObject oldOne, GameObject newOne)
		{
			if(isFirstTime)
				yield return new WaitForSeconds(21f);
			else
				yield return new WaitForSeconds(2.3f);

			if (oldOne != null)
			{
				TriggerAnimation(oldOne, ANIMATION_STATE_TRIGGER_HIDE);
				yield return new WaitForSeconds(0.3f);
			}
			TriggerAnimation(newOne, ANIMATION_STATE_TRIGGER_SHOW);
		}

		/// <summary>
		/// Resets the object to unit scale and, if it is a UIWidget, to an opaque white tint.
		/// </summary>
		private void ResetState(GameObject obj)
        {
            obj.transform.localScale = Vector3.one;
            var widget = obj.GetComponent<UIWidget>();
            if (widget)
            {
                widget.color = Color.white;
            }
        }

		private void TriggerAnimation(GameObject obj, string trigger)
		{
			// Objects without an Animator are left untouched and are not activated.
			var animator = obj.GetComponent<Animator>();
			if (animator == null)
			{
				return;
			}
            obj.SetActive(true);
			// Both triggers are cleared first so a pending Hide or Show cannot fire alongside the
			// new one.
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
			animator.SetTrigger(trigger);
		}

		private void OnDestroy()
		{
			// Releases any GAF movies still under this object when it is destroyed.
			ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
		}
    }
}
