/*
 * Runs the level-victory screen. A caller fills it through setters such as SetStars, SetScore,
 * SetAward and SetSerialState, then calls Refresh. Refresh fades the panel in and starts
 * coroutines for the coin roll, the character Spine animation and the GAF clips. The star count
 * stored by SetStars is shared state that those coroutines read only after their delays, so it has
 * to be set before those delays run out. Button handlers lock the UI and raise events after a
 * short delay for the owner to handle. The serial-win section chains Spine Complete callbacks: it
 * shakes a chest, pops queued reward animations off a stack and then shows the reward list.
 */
using UnityEngine;
using System.Collections;
using Alsanor.NumberUtils;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using System;
using Spine.Unity;
using static calmefen.ResourcesEx;
using Spine;

namespace TorreDor
{
	public class VictoryView : WireableView,IVictoryView
	{
		private const string starFlightAnimation = "StarFlight";
		private const string starOnAnimation = "StarOn";

		/// <summary>
		/// Seconds the fly-star track stays frozen before it plays. SetScore also uses it as the
		/// first term of the score animation's duration.
		/// </summary>
		[SerializeField]
		public float timeBeforeStart = 0.8f;
		/// <summary>
		/// Wait before each star's shake trigger and audio in DoAnimateStars. It is also part of
		/// the per-star time in SetScore's duration.
		/// </summary>
		[SerializeField]
		private float timeBeforeShake = 0.216666666666667f;
		[SerializeField]
		public float timeBeforeNextStar = 0.5f;

		/// <summary>
		/// Track time, in seconds, that OpenSerialBox jumps the chest animation forward to when the
		/// player taps before the animation reaches it.
		/// </summary>
		public float skipTime=1.3f;
		public CurveLabel title;
		public UnityEngine.Animation[] starAnimations;
		public UnityEngine.Animator shakeAnimator;

		public UILabel scoreLabel;
		public GameObject spark;

		public GAF.Core.GAFMovieClip paishouMC;
		public GAF.Core.GAFMovieClip piaodaiMC;

		public SkeletonAnimation flyStarsAni;//飞星星

		public SkeletonAnimation[] clearSumikkos;//胜利界面小动物
		private SkeletonAnimation currentVictorySumikko;//胜利界面的小动物

		public GameObject panelNode;
		public GameObject coinNode;
		public GameObject coinExNode;
		public GameObject energyNode;

		public UILabel coinLabel;
		public UILabel energyLabel;
		public UILabel totalCoinLabel;
		public UILabel totalEnergyLabel;
		public UILabel coinExLabel;

		public GameObject talkNode;
		public UISprite avatarBody;
		public UISprite avatarHandL;
		public UISprite avatarHandR;	
		/// <summary>
		/// Set by SetStars and read later by InitVictorySumikko, PlaySumikkoAnimation and
		/// PlayPaishouAni. If SetStars has not run, it stays 0 and the character animation names
		/// become "star0_all" and "star0_loop".
		/// </summary>
		private int star_num = 0;


		public GameObject sharebutton;
		public GameObject closeBt;
		public GameObject retryBt;
		public GameObject okBt;
		public GameObject nextBt;

		public UISprite nextCornerPic;
		public UILabel nextCornerDesc;
		public UISprite nextCornerProgress;
		public GameObject nextCornerNode;

		public UISprite nextAvatarPic;
		public UILabel nextAvatarDesc;
		public GameObject nextAvatarNode;

		public UILabel happinessScoreLabel;
		public UILabel happinessScoreLabelTitle;
		public Transform scoreBoardTrans;



		public UILabel event_currency_normal;
		public UILabel event_currency_award;
		public UILabel event_currency_total;

		public UILabel send_avatar_heart;
		public UILabel total_avatar_heart;

		public GameObject normalLevelAward;
		public GameObject eventLevelAward;

		public GameObject sendAvatarHeart;
		public GameObject totalSendAvatarHeart;

		public UITexture[] event_currency_icon_texture;

		public UIScrollView rewardScrollView;
		public UIGrid rewardGrid;

		//连通奖励界面
		public UILabel serialVicDesLabel;
		public UITable serialTable;
		public GameObject SerialVicRePre;
		public GameObject goldBox;
		public Spine.Unity.SkeletonAnimation boxPre;//宝箱
		public Spine.Unity.SkeletonAnimation boxMC;//宝箱
		public Spine.Unity.SkeletonAnimation serialMC;//数字
		public Spine.Unity.SkeletonAnimation lightPre;
		public Spine.Unity.SkeletonAnimation lightMC;

		public GameObject SerialVicPanel;//连通奖励界面
		public GameObject SerialVicRewardPanel;//领取奖励界面

		public UIScrollView SerialVicView;//领取奖励ui
		public UIGrid SerialVicGrid;//领取奖励内容
		public SerialVicItem SerialVicItemPrefab;//领取奖励预制内容

		public UILabel plusLabel;
		public UISprite[] itemsOne;//1个奖励的Item
		public UISprite[] itemsTwo;//2个奖励的Item
		public UISprite[] itemsThree;

		/// <summary>
		/// Reward animations for the opened chest. PlayNext pops one per Complete event, so the
		/// last config pushed by the caller plays first.
		/// </summary>
		private Stack<SerialVictoryBoxItemConfig> serialVicAnim = new Stack<SerialVictoryBoxItemConfig>();

		/// <summary>
		/// Kept so that DelaySeconds can replay the same count animation that SetSerialState
		/// picked.
		/// </summary>
		private string numname="";

		/// <summary>
		/// Set by OnNext and OnRetry so that a second click cannot queue another transition. It is
		/// cleared again each time ShowPanel runs.
		/// </summary>
		bool _inTransition;

		public event System.Action onNext;
		public event System.Action onRetry;

		public event System.Action onQuit;
		public event System.Action onScreenShot;

		public event System.Action playVictorySound;
		public event System.Action<int> playStarAudio;

		public event System.Action onMiniQuit;

		//连通奖励
		public event System.Action onSerialRePre;
		public event System.Action onSerialBoxPre;

		public GameObject normalLabelNode;
		public GameObject recommendLabelNode;
		public GameObject tutorialLabelNode;

		public GameObject touchPanel;

		public GameObject toysScoreUp;
		public GameObject themeScoreUp;

		public GameObject coinDouble;

		public UILabel _toysScoreUpAvatar;
		public UILabel _themeScoreUpAvatar;

		public GameObject topBar;
		public float topBar_Y_Offset;

		TweenAlpha taPanel;
		TweenPosition tpNextCorner;

		/// <summary>
		/// Hash of the "Play" trigger that DoAnimateStars fires once per star to shake the board.
		/// </summary>
		readonly int playAnimationId = Animator.StringToHash("Play");

		public string objectivesDescriptionText { private get; set; }

		public IList<ObjectiveProgress> progress { private get; set; }

		public string titleText { private get; set; }

		public string awardTitleText { private get; set; }

		public string toysScoreUpAvatar
		{
			set { _toysScoreUpAvatar.text = value; }
		}

		public string themeScoreUpAvatar
		{
			set { _themeScoreUpAvatar.text = value; }
		}

		public int currentFightAvatar { get; set; }

		public float spine_delay_time = 1.5f;
		public float paishou_delay_time = 1.5f;

		/// <summary>
		/// Totals stored by SetAward. RollCoin counts up to them, and StopRollCoin jumps straight
		/// to them.
		/// </summary>
		int coin;
		int coinEx;
		/// <summary>
		/// Amount added per frame during the coin roll. With a step of 2 and coin 7, the label
		/// shows 2, 4, 6, then 7.
		/// </summary>
		public int rollCoinStep = 2;
		/// <summary>
		/// Original score label colour, captured in Awake so that SetActivity can restore it after
		/// turning the label red.
		/// </summary>
		Color baseColor;
		/// <summary>
		/// Chooses between the gold-chest ("1") and normal-chest ("2") animation names in every
		/// serial-win handler.
		/// </summary>
		bool serialIsGold;
		/// <summary>
		/// Set true by SetSerialState and false by the first accepted OpenSerialBox tap, so the
		/// skip happens only once per serial result.
		/// </summary>
		bool canSkip;

		public void OnEsc()
		{
			OnClose();
		}

		/// <summary>
		/// Captures the label colour before SetActivity can change it. It also hides the panel
		/// until ShowPanel fades it in.
		/// </summary>
		void Awake()
		{
			baseColor = happinessScoreLabel.color;
			panelNode.SetActive(false);

			tpNextCorner = nextCornerNode.GetComponent<TweenPosition>();
		}

		/// <summary>
		/// Resets the serial-win layout and hides both of its panels. It then starts the panel fade
		/// and the coin roll in parallel.
		/// </summary>
		public override void Refresh()
		{
			serialTable.Reposition();
			SerialVicGrid.Reposition();
			SerialVicView.ResetPosition();

			SerialVicPanel.SetActive(false);
			SerialVicRewardPanel.SetActive(false);

			gameObject.SetActive(true);
			UnlockUI();

			StartCoroutine(ShowPanel());
			// Started by name so that StopRollCoin can stop it with StopCoroutine("RollCoin").
			StartCoroutine("RollCoin");
		}

		/// <summary>
		/// Picks the character for currentFightAvatar and shows it. It queues the star-count intro
		/// and then the loop, and leaves them frozen until PlaySumikkoAnimation releases them.
		/// </summary>
		IEnumerator InitVictorySumikko()
		{
			// Integer division followed by multiplication rounds down to a multiple of
			// CHARACTER_NUM_LIMIT. If the limit were 100, 305 would become 300, and
			// AddVictoryAvatar's division would give index 3.
			int avatarIndex = currentFightAvatar/CharacterConstants.CHARACTER_NUM_LIMIT * CharacterConstants.CHARACTER_NUM_LIMIT;

			currentVictorySumikko = AddVictoryAvatar(avatarIndex);
			if (currentVictorySumikko != null)
			{
				currentVictorySumikko.gameObject.SetActive(true);
				// The Spine state is only available after the object is active, so the coroutine
				// waits frame by frame until it exists.
				while (currentVictorySumikko.state == null)
				{
					yield return new WaitForEndOfFrame();
				}
				currentVictorySumikko.state.ClearTrack(0);

				var trackEntryStarOn = currentVictorySumikko.state.SetAnimation(0, "star" + star_num + "_all", false);

				float endTime = trackEntryStarOn.EndTime;
				currentVictorySumikko.state.AddAnimation(0, "star" + star_num + "_loop", true, endTime);
				// Freezes playback at the first frame. PlaySumikkoAnimation sets the scale back to
				// 1 after spine_delay_time.
				currentVictorySumikko.state.TimeScale = 0;
			}
		}

		/// <summary>
		/// Divides the rounded value back down to an index into clearSumikkos. Any index below 1 is
		/// raised to 1, so element 0 is never returned.
		/// </summary>
		private SkeletonAnimation AddVictoryAvatar(int avatarType)
		{
			var VictoryAvatarIndex = avatarType / CharacterConstants.CHARACTER_NUM_LIMIT;
			if (VictoryAvatarIndex < 1)
			{
				VictoryAvatarIndex = 1;
			}
			return clearSumikkos[VictoryAvatarIndex];
		}


		/// <summary>
		/// Sets the title, restarts the alpha tween from its beginning and resets the shake
		/// animator to Idle. After 0.2 seconds it starts the GAF clips and the character animation
		/// side by side.
		/// </summary>
		IEnumerator ShowPanel()
		{
			// Re-enables OnNext and OnRetry for this showing of the screen.
			_inTransition = false;

			title.SetText(titleText);

			if (taPanel == null)
			{
				taPanel = panelNode.gameObject.GetComponent<TweenAlpha>();
			}

			panelNode.SetActive(true);
			shakeAnimator.Play("Idle");

			taPanel.ResetToBeginning();
			taPanel.Play();

			yield return new WaitForSeconds(0.2f);
			StartCoroutine(PlayPaishouAni());
			StartCoroutine(PlaySumikkoAnimation());
		}

		/// <summary>
		/// Hides the star, panel, GAF and character objects and clears currentVictorySumikko so
		/// that the next Refresh picks again.
		/// </summary>
		public override void Remove()
		{
			flyStarsAni.gameObject.SetActive(false);
			panelNode.SetActive(false);
			if (paishouMC != null)
			{
				paishouMC.gotoAndStop(1);
				paishouMC.gameObject.SetActive(false);
			}
			if (currentVictorySumikko != null)
			{
				currentVictorySumikko.gameObject.SetActive(false);
				currentVictorySumikko = null;
			}
			spark.gameObject.SetActive(false);
			HideNextGoal();

			// Clears the treasure award items that AddTreasureAward added, so they do not pile up
			// across showings.
			NGUITools.DestroyChildren(grid.transform);
			base.Remove();
		}

		private void Start()
		{
			HideNextGoal();
			ForIPhoneX();
		}

		/// <summary>
		/// Shifts the top bar by topBar_Y_Offset on tall screens.
		/// </summary>
		private void ForIPhoneX()
		{

			// This is integer division, so 2436 by 1125 gives 2 and the shift is applied, while
			// 1920 by 1080 gives 1 and it is not.
			if (Screen.height / Screen.width >= 2) //全面屏,适配刘海黑带
			{
				var pos = topBar.transform.localPosition;
				topBar.transform.localPosition = new Vector3(pos.x, pos.y + topBar_Y_Offset, pos.z);
			}
		}

		private void HideNextGoal()
		{
			nextCornerNode.SetActive(false);
			nextAvatarNode.SetActive(false);
		}

		/// <summary>
		/// Waits for the character setup to finish, then for spine_delay_time. It then unfreezes
		/// the queued animation and shows the spark for 3 or more stars.
		/// </summary>
		private IEnumerator PlaySumikkoAnimation()
		{
			yield return StartCoroutine(InitVictorySumikko());
			yield return new WaitForSeconds(spine_delay_time);
			//show sparks when star_num big than 2
			if (star_num > 2)
			{
				spark.gameObject.SetActive(true);
			}
			if (currentVictorySumikko != null)
			{
				currentVictorySumikko.state.TimeScale = 1;
			}
		}

		/// <summary>
		/// After paishou_delay_time, plays both GAF clips from frame 1, but only for 3 or more
		/// stars. About 1.4 seconds later it plays the applause sound.
		/// </summary>
		private IEnumerator PlayPaishouAni()
		{
			yield return new WaitForSeconds(paishou_delay_time);

			// For fewer than 3 stars the clips stay hidden and no applause plays.
			if (star_num < 3)
				yield break;

			paishouMC.gameObject.SetActive(true);
			piaodaiMC.gameObject.SetActive(true);
			// Waits one frame after activation before the clips are told to play.
			yield return new WaitForEndOfFrame();

			paishouMC.gotoAndPlay(1);
			piaodaiMC.gotoAndPlay(1);

			//音效
			yield return new WaitForSeconds(1.4f);
			DefaultButton.audioService.Play(AudioId.ResultApplause, true);
		}

		public void SetLevelNum(int currLevel, List<int> checkList, bool isLastLevel, bool forceHide)
		{
			//if it's newest level, hide retry button & change close button color
			if ((ModelInstance.Instance.user.newLevelIndex == currLevel + 1 && checkList.Contains(currLevel + 1)) || forceHide)
			{
				// Treasure levels keep the close button even when retry is hidden.
				if (!LevelType.IsTreasureLevel(currLevel))
				{
					closeBt.SetActive(false);
				}
				retryBt.SetActive(false);
			}
			else
			{
				closeBt.SetActive(true);
				retryBt.SetActive(true);
			}
			// Next and OK are exclusive: the last level shows only OK.
			nextBt.SetActive(!isLastLevel);
			okBt.SetActive(isLastLevel);
		}

		/// <summary>
		/// The 1.5-second lock and _inTransition together drop repeated clicks. onNext fires 0.2
		/// seconds later through DelayInvoke.
		/// </summary>
		public void OnNext()
		{
			if (!_inTransition && onNext != null)
			{
				if (!LockUI(1.5f))
					return;
				_inTransition = true;
				StartCoroutine(DelayInvoke(onNext, 0.2f));
			}
		}

		/// <summary>
		/// Activity levels and any type other than Treasure get the same normal award panel.
		/// Treasure shows only the treasure award panel.
		/// </summary>
		public void SetAwardType(LevelType.TypeID typeID)
		{
			if (typeID == LevelType.TypeID.Activity)
			{
				normalLevelAward.SetActive(true);
				eventLevelAward.SetActive(false);
				treasureLevelAward.SetActive(false);
				return;
			}
			if(typeID == LevelType.TypeID.Treasure)
			{
				normalLevelAward.SetActive(false);
				eventLevelAward.SetActive(false);
				treasureLevelAward.SetActive(true);
				return;
			}
			normalLevelAward.SetActive(true);
			eventLevelAward.SetActive(false);
			treasureLevelAward.SetActive(false);
		}
		/// <summary>
		/// Shows only the event award panel and fills it with preformatted strings.
		/// </summary>
		public void SetEventAward(string coin,string coinEx,string total,string coinIcon)
		{
			normalLevelAward.SetActive(false);
			eventLevelAward.SetActive(true);
			treasureLevelAward.SetActive(false);
			event_currency_award.text = coinEx;
			event_currency_normal.text = coin;
			event_currency_total.text = total;
			// The icon texture is loaded once and assigned to every slot in
			// event_currency_icon_texture.
			var texture = LoadResourcesOrLocal<Texture2D>("Materials/event_huobi/" + coinIcon);
			for(int i=0;i< event_currency_icon_texture.Length;i++)
			{
				event_currency_icon_texture[i].mainTexture = texture;
			}
		}

		/// <summary>
		/// 显示结算获得的奖励
		/// </summary>
		public void SetAward(
			int coin, 
			int coinEx, 
			int energy, 
			int avatarID, 
			bool showAvatarHeart, 
			int heart)
		{
			// Only stores the coin totals. The coin labels start at "0" so that RollCoin, started
			// by Refresh, animates them up.
			normalLabelNode.SetActive(energy > 0);
			coinExNode.SetActive(true);
			this.coin = coin;
			this.coinEx = coinEx;

			coinExLabel.text = "0";
			coinLabel.text = "0";
			totalCoinLabel.text = "0";
			energyLabel.text = string.Format("{0}",energy);
			totalEnergyLabel.text = string.Format("{0}",energy);
			//咱们带来了新伙伴：微碎片奖励和姬友叶带来奖励 才要显示
			recommendLabelNode.SetActive(coinEx != 0 && avatarID != 0);

			//序章胜利界面显示
			tutorialLabelNode.SetActive(coinEx != 0 && avatarID == 0);

			// The avatar talk bubble shows only when there is no extra coin and there is a
			// non-zero avatar.
			if (coinEx != 0 || avatarID == 0)
			{
				talkNode.SetActive(false);
			}
			else
			{
				talkNode.SetActive(true);
				avatarBody.spriteName = "victory_" + avatarID;
				avatarHandL.spriteName = "victory_hand_" + avatarID;
				avatarHandR.spriteName = "victory_hand_" + avatarID;
			}

			if (showAvatarHeart)
			{
				send_avatar_heart.text = heart.ToString();
				total_avatar_heart.text = heart.ToString();
				sendAvatarHeart.SetActive(true);
				totalSendAvatarHeart.SetActive(true);
			}
			else
			{
				sendAvatarHeart.SetActive(false);
				totalSendAvatarHeart.SetActive(false);
			}

			// Hides the reward list briefly and then re-lays it out, so the grid positions reflect
			// the nodes toggled above.
			StartCoroutine(DelayResetRewardView(0.1f));
		}

		/// <summary>
		/// Deactivates the scroll view for the given delay. It then reactivates it and repositions
		/// the grid and the scroll view.
		/// </summary>
		IEnumerator DelayResetRewardView(float delay)
		{
			rewardScrollView.gameObject.SetActive(false);
			yield return new WaitForSeconds(delay);
			rewardScrollView.gameObject.SetActive(true);
			rewardGrid.Reposition();
			rewardScrollView.ResetPosition();
		}

		/// <summary>
		/// Counts the base coins up first and then the extra coins, one step per frame. The total
		/// label adds them, for example coin 10 plus coinEx 4 ends at 14. touchPanel stays active
		/// for the whole roll.
		/// </summary>
		IEnumerator RollCoin()
		{
			touchPanel.SetActive(true);
			int currCoin = 0;
			while (currCoin < coin)
			{
				currCoin = Math.Min(coin, currCoin + rollCoinStep);
				coinLabel.text = currCoin.ToString();
				totalCoinLabel.text = currCoin.ToString();
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
			currCoin = 0;
			while (currCoin < coinEx)
			{
				currCoin = Math.Min(coinEx, currCoin + rollCoinStep);
				coinExLabel.text = currCoin.ToString();
				totalCoinLabel.text = (coin + currCoin).ToString();
				yield return new WaitForEndOfFrame();
			}
			touchPanel.SetActive(false);
		}

		/// <summary>
		/// Stops the roll and writes the final values straight to the labels. It works whether the
		/// roll finished or not.
		/// </summary>
		public void StopRollCoin()
        {
			touchPanel.SetActive(false);
			StopCoroutine("RollCoin");
			coinLabel.text = coin.ToString();
			coinExLabel.text = coinEx.ToString();
			totalCoinLabel.text = (coinEx + coin).ToString();
        }

		/// <summary>
		/// Same guard as OnNext, with a 1.5-second lock and a 0.2-second delayed onRetry.
		/// </summary>
		public void OnRetry()
		{
			if (!_inTransition && onRetry != null)
			{
				if (!LockUI(1.5f))
					return;
				_inTransition = true;
				StartCoroutine(DelayInvoke(onRetry, 0.2f));
			}
		}

		/// <summary>
		/// Does not set _inTransition, so screenshots are limited only by the 0.4-second lock.
		/// </summary>
		public void OnScreenShot()
		{
			if (onScreenShot != null)
			{
				if (!LockUI(0.4f))
					return;
				StartCoroutine(DelayInvoke(onScreenShot, 0.2f));
			}
		}

		public void OnClose()
		{
			if (onQuit != null)
			{
				if (!LockUI(1.5f))
					return;
				StartCoroutine(DelayInvoke(onQuit, 0.2f));
			}
		}

		/// <summary>
		/// Plays the victory sound and stores the star count. The animate argument does not change
		/// what it does.
		/// </summary>
		public void SetStars(int value, bool animate)
		{
			playVictorySound();
			star_num = value;
			StartCoroutine(DoAnimateStars(value));
		}

		/// <summary>
		/// After 0.4 seconds, shows the flying stars. It queues the star-count fly animation then
		/// its loop, freezes them for timeBeforeStart, then triggers one shake and one star sound
		/// per star.
		/// </summary>
		private IEnumerator DoAnimateStars(int value)
		{
			yield return new WaitForSeconds(0.4f);
			flyStarsAni.gameObject.SetActive(true);
			while (flyStarsAni.state == null)
			{
				yield return new WaitForEndOfFrame();
			}

			int v = value;

			// With 0 stars, the object is shown but no animation is set.
			if (v > 0)
			{
				TrackEntry trackEntryStarFly = flyStarsAni.state.SetAnimation(0, "star" + v + "_fly", false);

				float endTime = trackEntryStarFly.EndTime;
				flyStarsAni.state.AddAnimation(0, "star" + v + "_loop", true, endTime);
				flyStarsAni.state.TimeScale = 0;

				yield return new WaitForSeconds(timeBeforeStart);
				flyStarsAni.state.TimeScale = 1;

				// For 3 stars the loop takes 3 × (timeBeforeShake + timeBeforeNextStar), about
				// 2.15 seconds with the defaults.
				for (int i = 0; i < value; i++)
				{
					yield return new WaitForSeconds(timeBeforeShake);
					shakeAnimator.SetTrigger(playAnimationId);
					playStarAudio(i);

					yield return new WaitForSeconds(timeBeforeNextStar);
				}
			}
		}

		public void SetHappinessScore(int happinessScore, string thousandsSeparator)
		{
			happinessScoreLabel.text = NumberHelpers.FormatWithThousandsSeparator(happinessScore, thousandsSeparator);
		}

		/// <summary>
		/// When animate is set, the score counts up over the same time the stars take. Otherwise it
		/// is written at once.
		/// </summary>
		public void SetScore(int value, string prefixText, string thousandsSeparator, bool animate, int stars)
		{
			//注释 预制体已配置分数前缀
			prefixText = "";
			if (animate)
			{
				// With the defaults and 3 stars: 0.8 + (0.2167 + 0.5) × 3 ≈ 2.95 seconds.
				float totalTime = timeBeforeStart + (timeBeforeShake + timeBeforeNextStar) * stars;
				StartCoroutine(DoAnimateScore(value, prefixText, thousandsSeparator, totalTime));
			}
			else
			{
				SetScore(value, prefixText, thousandsSeparator);
			}
		}

		/// <summary>
		/// Computes the score from elapsed time rather than per-frame steps, so the length does not
		/// depend on frame rate. A target of 0 or below ends without writing.
		/// </summary>
		IEnumerator DoAnimateScore(int target, string prefixText, string thousandsSeparator, float totalTime)
		{
			float _time = UnityEngine.Time.time;
			int score = 0;
			while (score < target)
			{
				// Halfway through a 2.95-second run with target 10000, this truncates 5000.
				// Math.Min keeps the last frame from passing the target.
				score = Math.Min(target, (int)Math.Truncate(target * (Time.time - _time) / totalTime));
				SetScore(score, prefixText, thousandsSeparator);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Formats the number and moves the score board left so that it clears the label's half
		/// width plus 80.
		/// </summary>
		private void SetScore(int value, string prefixText, string thousandsSeparator)
		{
			scoreLabel.text = NumberHelpers.FormatToBetterNumber(NumberHelpers.FormatWithThousandsSeparator(value, thousandsSeparator));

			//适应Label长度
			var newPosition = scoreBoardTrans.localPosition;
			newPosition.x = 0f;
			var width = scoreLabel.width/2;
			// A label width of 300 gives x = -230. The board only ever moves further left, never
			// back.
			newPosition.x = -width - 80;
			if (newPosition.x < scoreBoardTrans.localPosition.x)
			{
				scoreBoardTrans.localPosition = newPosition;
			}
		}

		public void SetRefillBadge(bool visible)
		{

		}

		public void SetShareButton(bool visible)
		{
		}

		public void SetStr(string title, string desc)
		{

		}

		public void InitIcons(IList<ObjectiveProgress> progress)
		{

		}

		public void SetMiniLevelsProgress(List<int> states)
		{
		}

		/// <summary>
		/// When visible, fills the next-goal corner, where progress is the sprite's fill amount,
		/// and restarts its slide tween from the beginning.
		/// </summary>
		public void SetNextCorner(string pic, string desc, float progress, bool visible)
		{
			if (visible)
			{
				nextCornerPic.spriteName = pic;
				nextCornerDesc.text = desc;
				nextCornerProgress.fillAmount = progress;
				nextCornerNode.SetActive(true);

				tpNextCorner.ResetToBeginning();
				tpNextCorner.Play();
			}
			else
			{
				nextCornerNode.SetActive(false);
			}
		}

		public void SetNextAvatar(string pic, string desc)
		{
			nextAvatarPic.spriteName = pic;
			nextAvatarDesc.text = desc;
			nextAvatarNode.SetActive(true);
		}

		void OnDestroy()
		{
			ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
		}

		public void SetCoinDouble(bool isCoinDouble)
		{
			coinDouble.SetActive(isCoinDouble);
		}

		/// <summary>
		/// The toy-score bonus turns both happiness labels red. Without it they return to the
		/// colour captured in Awake.
		/// </summary>
		public void SetActivity(IActivityConfig activity)
		{
			toysScoreUp.SetActive(activity.toysScoreUp);
			themeScoreUp.SetActive(activity.themeScoreUp);

			//judge activity, change the color of score label
			if (activity.toysScoreUp)
			{
				happinessScoreLabel.color = new Color(1, 0, 0);
				happinessScoreLabelTitle.color = new Color(1, 0, 0);
			}
			else
            {
				happinessScoreLabel.color = baseColor;
				happinessScoreLabelTitle.color = baseColor;
			}
		}

		/// <summary>
		/// Hides the serial-win plus sign, the count node and the chest.
		/// </summary>
		public void HideSerialVic()
        {
			plusLabel.gameObject.SetActive(false);
			SerialVicRePre.SetActive(false);
			goldBox.SetActive(false);
		}

		/// <summary>
		/// Sets up the serial-win result. It shows the count and chest nodes as requested, picks
		/// the 1-, 2- or 3-icon reward row, and plays the count animation. It loops the chest with
		/// an intro played 0.5 seconds later, schedules the opening after 1 second, and rebuilds
		/// the reward list from typedic.
		/// </summary>
		public void SetSerialState(int serialCount, bool repre, bool showBox, bool isGoldBox, Stack<SerialVictoryBoxItemConfig> configs, Dictionary<string,int> typedic, List<string> icons)
		{
			panelNode.SetActive(true);
			SerialVicRePre.SetActive(repre);
			goldBox.SetActive(showBox);
			serialVicAnim = configs;
			serialIsGold = isGoldBox;
			canSkip = true;

			plusLabel.gameObject.SetActive(repre && showBox);

			// A count of 0 or 1 uses a different localized description.
			if (serialCount <= 1)
			{
				serialVicDesLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward_2");
			}
			else
			{
				serialVicDesLabel.text = ModelInstance.Instance.localizationService.GetText("serialvic_prestart_reward");
			}

			//奖励
			switch (icons.Count)
            {
				// Only one row is shown for 0 to 3 icons. A count above 3 matches no case and
				// leaves the rows as they were.
				case 0:
					itemsTwo[0].transform.parent.gameObject.SetActive(false);
					itemsOne[0].transform.parent.gameObject.SetActive(false);
					itemsThree[0].transform.parent.gameObject.SetActive(false);
					break;
				case 1:
					itemsOne[0].spriteName = icons[0];
					itemsOne[0].transform.parent.gameObject.SetActive(true);
					itemsTwo[0].transform.parent.gameObject.SetActive(false);
					itemsThree[0].transform.parent.gameObject.SetActive(false);
					break;
				case 2:
					itemsTwo[0].spriteName = icons[0];
					itemsTwo[1].spriteName = icons[1];
					itemsTwo[0].transform.parent.gameObject.SetActive(true);
					itemsOne[0].transform.parent.gameObject.SetActive(false);
					itemsThree[0].transform.parent.gameObject.SetActive(false);
					break;
				case 3:
					itemsThree[0].spriteName = icons[0];
					itemsThree[1].spriteName = icons[1];
					itemsThree[2].spriteName = icons[2];
					itemsThree[0].transform.parent.gameObject.SetActive(true);
					itemsTwo[0].transform.parent.gameObject.SetActive(false);
					itemsOne[0].transform.parent.gameObject.SetActive(false);
					break;
            }
			

			if (repre)
			{
				// A serialCount of 3 gives "rensyou_count_2-3".
				numname = "rensyou_count_" + (serialCount - 1) + "-" + serialCount;
				serialMC.state.SetAnimation(0, numname, false);
			}
			//刷新宝箱动画
			if (showBox)
			{
				if (serialIsGold)
				{
					boxPre.state.SetAnimation(0, "result1_2", true);
				}
				else
				{
					boxPre.state.SetAnimation(0, "result2_2", true);
				}
				// After 0.5 seconds, plays the one-shot intro. RepeatShakeBoxPre then returns the
				// chest to its loop when the intro completes.
				Loom.QueueOnMainThread(() =>
				{
					if (serialIsGold)
				{
					boxPre.state.SetAnimation(0, "result1_1", false);
					boxPre.state.Complete += RepeatShakeBoxPre;
				}
				else
				{
					boxPre.state.SetAnimation(0, "result2_1", false);
					boxPre.state.Complete += RepeatShakeBoxPre;
				}
				}, 0.5f);
				
				serialTable.Reposition();
			}
			//播放连通奖励数值变换
			StartCoroutine(DelayPlaySerialAnim(1, showBox));

			//刷新奖励界面
			serialTable.Reposition();//某种奇妙原因，Start函数不能正常显示，故在这里被迫执行
			serialTable.repositionNow = true;

			// Old reward items are destroyed before adding one per typedic entry, each with its
			// texture and count.
			NGUITools.DestroyChildren(SerialVicGrid.transform);

			foreach(var kv in typedic)
			{
				SerialVicItem item = NGUITools.AddChild(SerialVicGrid.gameObject, SerialVicItemPrefab.gameObject).GetComponent<SerialVicItem>();
				item.icon.mainTexture = LoadResourcesOrLocal<Texture>("mail_texture/" + kv.Key);
				item.num.text = kv.Value.ToString();
			}
			SerialVicGrid.Reposition();
			SerialVicGrid.repositionNow = true;
			SerialVicView.ResetPosition();
		}

		/// <summary>
		/// Hides the opening panel, waits, and opens the chest only if reward animations are
		/// queued. The open animation then repeats through RepeatShakeBox until the player taps.
		/// </summary>
		private IEnumerator DelayPlaySerialAnim(float delay, bool showBox)
		{
			SerialVicPanel.SetActive(false);
			yield return new WaitForSeconds(delay);
			if (serialVicAnim.Count > 0)
			{
				SerialVicPanel.SetActive(true);
				if (serialIsGold)
				{
					boxMC.state.SetAnimation(0, "chest1_open", false);
				}
				else
				{
					boxMC.state.SetAnimation(0, "chest2_open", false);
				}
				// Removing the handler before adding it keeps repeated SetSerialState calls from
				// stacking handlers.
				boxMC.state.Complete -= RepeatShakeBox;
				boxMC.state.Complete += RepeatShakeBox;
			}
		}

		/// <summary>
		/// Handles one Complete event only: it unsubscribes itself and switches the chest back to
		/// its looping animation.
		/// </summary>
		public void RepeatShakeBoxPre(Spine.AnimationState state, int index, int loopcount)
		{
			boxPre.state.Complete -= RepeatShakeBoxPre;
			if (serialIsGold)
			{
				boxPre.state.SetAnimation(0, "result1_2", true);
			}
			else
			{
				boxPre.state.SetAnimation(0, "result2_2", true);
			}
		}

		/// <summary>
		/// Replays the open animation on each completion until OpenSerialBox replaces this handler
		/// with PlayNext.
		/// </summary>
		public void RepeatShakeBox(Spine.AnimationState state, int index, int loopcount)
		{
			if (serialIsGold)
			{
				boxMC.state.SetAnimation(0, "chest1_open", false);
			}
			else
			{
				boxMC.state.SetAnimation(0, "chest2_open", false);
			}
		}

		/// <summary>
		/// Unsubscribes itself and replays the stored count animation after 2 seconds.
		/// </summary>
		public void RepeatShowNum(Spine.AnimationState state, int index, int loopcount)
		{
			serialMC.state.Complete -= RepeatShowNum;
			StartCoroutine(DelaySeconds(2, state));
		}

		private IEnumerator DelaySeconds(int seconds, Spine.AnimationState state)
		{
			yield return new WaitForSeconds(seconds);
			serialMC.state.SetAnimation(0, numname, false);
		}

		/// <summary>
		/// On each Complete event, plays the next popped reward animation. Once the stack is empty
		/// it unsubscribes and swaps the opening panel for the reward panel.
		/// </summary>
		public void PlayNext(Spine.AnimationState state, int index, int loopcount)
		{
			if (serialVicAnim.Count > 0)
			{
				SerialVictoryBoxItemConfig peek = serialVicAnim.Pop();
				boxMC.state.SetAnimation(0, peek.anim, false);
			}
			else
			{
				boxMC.state.Complete -= PlayNext;
				SerialVicPanel.SetActive(false);
				SerialVicRewardPanel.SetActive(true);
			}
		}

		public void OnCloseSerialVicRewardPanel()
		{
			SerialVicRewardPanel.SetActive(false);
			SerialVicPanel.SetActive(false);
		}

		/// <summary>
		/// On the first accepted tap, switches the preview chest to its final loop and hands
		/// Complete events to PlayNext. It also skips the open animation ahead, so a track at 0.4
		/// seconds jumps to 1.3 with the default skipTime.
		/// </summary>
		public void OpenSerialBox()
		{
			if (!canSkip)
			{
				return;
			}

			if (!LockUI(1))
			{
				return;
			}

			if (serialIsGold)
			{
				boxPre.state.SetAnimation(0, "result1_3", true);
			}
			else
			{
				boxPre.state.SetAnimation(0, "result2_3", true);
			}
			canSkip = false;
			boxMC.state.Complete -= RepeatShakeBox;
			boxMC.state.Complete += PlayNext;
			if (boxMC.state.GetCurrent(0).Time < skipTime)
			{
				boxMC.state.GetCurrent(0).time = skipTime;
			}
		}


		/// <summary>
		/// Raises onSerialRePre behind a 0.6-second lock.
		/// </summary>
		public void OnClickSerialVicRePre()
		{
			if (!LockUI(0.6f))
				return;

			if (onSerialRePre != null)
			{
				onSerialRePre();
			}
		}

		public void OnClickSerialVIcBoxPre()
		{
			if (!LockUI(0.6f))
				return;

			if (onSerialBoxPre != null)
			{
				onSerialBoxPre();
			}
		}
		#region 圣诞活动宝箱特殊结算
		public GameObject treasureBoxItem;
		public GameObject treasureLevelAward;
		public UIGrid grid;
		public UIScrollView scrollView;
		/// <summary>
		/// Adds one treasure item under the grid at height y and fills it. Remove destroys these
		/// items.
		/// </summary>
		public void AddTreasureAward(string treasureBox, string treasureIcon, string numLabel, bool isBase, int y)
		{
			var VictoryTreasureLevelitem = NGUITools.AddChild(grid.gameObject, treasureBoxItem);
			VictoryTreasureLevelitem.transform.localPosition = new Vector3(0,y,0);
			VictoryTreasureLevelitem.SetActive(true);
			VictoryTreasureLevelitem.GetComponent<TorreDor.VictoryTreasureLevelitem>().SetTreasure(treasureBox,treasureIcon,numLabel, isBase);
		}
		/// <summary>
		/// Lays out the added treasure items and resets the scroll position.
		/// </summary>
		public void ResetTreasureAwards()
		{
			grid.Reposition();
			scrollView.ResetPosition();
		}
		#endregion
	}
}
