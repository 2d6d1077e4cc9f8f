/*
 * Drives a Unity gacha screen built from NGUI panels, Spine and GAF animations, and raises events
 * for an outside listener that owns balances and results. A coin, diamond or ticket button checks
 * the local balance, clears the mode flags, and then enters STATE_ANI. STATE_ANI sets the mode
 * flags and loops the "TAP" Spine animation until TapSwfMC plays the opening animation. Once that
 * animation passes skipTime, or SkipSwfMC jumps to it, StartGacha runs DelayGachaDone, which
 * raises onGachaDone or onGachaSpecialDone; the listener then calls back RefreshGachaEnd,
 * RefreshCreditExchange or the score-up methods. Every panel change goes through SwitchTo, which
 * keeps currentNode/lastNode and fires Animator Show/Hide triggers. Refresh must run first so that
 * the start panel, node bookkeeping and GAF stop handler are set up.
 */
using calmefen;
using System;
using System.Collections;
using System.Collections.Generic;
using GAFInternal.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using strange.extensions.mediation.impl;
using AppsFlyerSDK;


namespace TorreDor
{
	/// <summary>
	/// Balances and costs are pushed in through the properties below and read back when buttons are
	/// refreshed; the view itself only changes coin and ticket, by deducting them locally in
	/// DelayGachaDone.
	/// </summary>
	public class GachaView : WireableView, IGachaView
	{
		public GameObject startGachaPanel;
		public GameObject endGachaPanel;
		public GameObject avatarItemPanel;
		public UIButton currencyGachaBtn;
		public UIButton ticketGachaBtn;
		public UIButton diamondGachaBtn;
		public UILabel costLabel;
		public UILabel totalGoldLabel;
		public UILabel costDiamondLabel;
		public UILabel totalDiamondLabel;
		public UILabel totalTicketLabel;
		public UILabel ticketCostLabel;
		public GameObject newItemTip;
		public UITexture itemTexture;
		public UILabel itemNameLabel;
		public UILabel descLabel; 
		public GachaProgressBar progressBar;
		public GachaProgressBar progressBarEnd;
		public GachaProgressBar progressBarRepeat;
		public GameObject creditExchageView;
		/// <summary>
		/// Filled in order from the exchange item list; each texture's name is set to its item id
		/// so that OnClickCreditItem can parse the id back out.
		/// </summary>
		public UITexture[] creditExchageItems;
		public GameObject sellUpNode;
		
		public SkeletonAnimation gachaMC;
		public Transform gachaMCRoot;
        public SkeletonAnimation gachaRateUp;
		public GameObject announcement;
		public AnnouncementItem announcementItem;
		public GameObject announcementGrid;

		public Animator gachaAnimator;

		public GameObject repeat_unlock_panel;
		public Animator repeatitemAnimation;
		public Animation unlockAvatarAnimation;
		public UI2DSprite unlock_avatar_head;
		public UILabel unlock_avatar_theme_label;
		public GameObject endLight;
		public UI2DSprite gachaResultItem;
		/// <summary>
		/// When this clip stops playing, the handler hooked in Refresh restarts it at frame 40.
		/// </summary>
		public GAF.Core.GAFMovieClip exchangeMaxAniamtion;
		public Animation[] exchangeItemsAnimation;
		public GameObject exchangeLight;
		public UILabel discountCost;
		public UIButton gachaAgainBtn;
		public GameObject creditUpNode1;
		public GameObject creditUpNode2;
		public GameObject rateUpNode;
		public UILabel rateUpAvatarName;
		public UILabel rateUpThemeName;
		public GachaItemTip itemTip;
		public GameObject happinessDetailBtn;
		public GameObject backBtn;

		public GameObject UpNode;
		public GameObject DownNode;

		public GameObject ticketSelectorPanel;
		public UIGrid ticketGrid;
		public GameObject ticketPrefab;
		public UIScrollView ticketScrollView;

		public GameObject oriCoinCost;
		public GameObject saleNode;

		/// <summary>
		/// Arguments are (coin draw, diamond draw); (false, false) means an ordinary ticket draw.
		/// </summary>
		public event System.Action<bool, bool> onGachaDone;
		/// <summary>
		/// Receives the id of the special ticket that was spent.
		/// </summary>
		public event System.Action<int> onGachaSpecialDone;
		public event System.Action onCancel;
		public event System.Action onGachaAgain;
		public event System.Action onCoinShop;
		public event System.Action onDiamondShop;
		public event System.Action<int> onCreditExchange;
		/// <summary>
		/// Receives the item id and a tip index from 1 to 3.
		/// </summary>
		public event System.Action<int, int> onClickItemTip;
		public event System.Action checkHasNewItem;
		public event System.Action outOfTicket;
		public event System.Action onCheckCreditExchange;
		public event System.Action onShowGachaTicketList;
		public event System.Action<GameObject, AnnouncementItem> onSetAnnouncementPanel;

		[HideInInspector]
		public IAvatarAnimationList avatarAnimationList { get; set; }

		/// <summary>
		/// Local copy of the coin balance; RefreshGachBtn compares it with cost and DelayGachaDone
		/// subtracts cost from it.
		/// </summary>
		[HideInInspector]
		public int coin { get; set; }

		[HideInInspector]
		public int ticket { get; set; }

		[HideInInspector]
		public int diamond { get; set; }

		public string currencyText
		{
			set
			{
				totalDiamondLabel.text = value;
			}
		}

		public string coinText
		{
			set
			{
				totalGoldLabel.text = value;
			}
		}

		public string totalTicketNumTip
		{
			set
			{
				totalTicketLabel.text = value;
			}
		}

		/// <summary>
		/// ticket_cost drives both button enabling and the local deduction, while ticket_cost_str
		/// is only the text shown on the ticket button.
		/// </summary>
		public int ticket_cost{ get; set; }
		/// <summary>
		/// When this is above zero, TicketGacha opens the special ticket list instead of drawing.
		/// </summary>
		public int specialTicketNum{ get; set; }

		/// <summary>
		/// Id of the chosen special ticket; any value above zero routes a ticket draw in
		/// DelayGachaDone to onGachaSpecialDone, and 0 means the ordinary ticket.
		/// </summary>
		private int _currentSpecialTicket;
		public int currentSpecialTicket 
		{

			get 
			{ 
				return _currentSpecialTicket;
			}

			set 
			{
				_currentSpecialTicket = value;
			}

		}

		public string ticket_cost_str{ get; set; }

		/// <summary>
		/// Progress out of 100; when progressTotal + progressDelta reaches 100, RefreshGachaEnd
		/// disables the draw-again button.
		/// </summary>
		public int progressTotal{ get; set; }
		public int progressDelta{ get; set; }

		[HideInInspector]
		public int cost { get; set; }

		[HideInInspector]
		public int originCost { get; set; }

		[HideInInspector]
		public int costDiamond { get; set; }

		/// <summary>
		/// Mode flags are cleared when a button is pressed and set only inside the STATE_ANI
		/// callback; when both are false, DelayGachaDone treats the draw as a ticket draw.
		/// </summary>
		[HideInInspector]
		public bool isCurrencyGacha { get; set; }

		[HideInInspector]
		public bool isDiamondGacha { get; set; }

		[HideInInspector]
		public IAudioService audioService { get; set; }

		/// <summary>
		/// Panel being shown and the one shown before it; they are updated as soon as a switch
		/// starts, not when its animation finishes.
		/// </summary>
		private GameObject currentNode;
		private GameObject lastNode;

		/// <summary>
		/// Followed by the avatar id, e.g. avatarID 3 loads "gacha_unlock/unlock_3".
		/// </summary>
		private const string GACHA_UNLOCK_AVATAR = "gacha_unlock/unlock_";

		private void Start ()
		{
			ForIPhoneX ();
		}

		/// <summary>
		/// Integer division truncates the ratio: 2436/1125 gives 2 and moves both nodes outward,
		/// while 1920/1080 gives 1 and leaves them where they are.
		/// </summary>
		private void ForIPhoneX()
		{
			if (Screen.height / Screen.width >= 2) {
				UpNode.transform.localPosition = new Vector3 (0f, 893f, 0f);
				DownNode.transform.localPosition = new Vector3 (0f, -677f, 0f);
			}
		}

		/// <summary>
		/// Checks run in this order: an unsuccessful LockUI call aborts, an open ticket selector is
		/// closed first, and nothing else happens unless the gacha animator is in "Gacha.init", so
		/// a back press during a draw animation is ignored.
		/// </summary>
		public void OnEsc()
		{
			if (!LockUI (0.5f)) {
				return;
			}
			if (ticketSelectorPanel.activeInHierarchy) {
				ticketSelectorPanel.SetActive (false);
				return;
			}
			if (!gachaAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Gacha.init")) {
				return;
			}
			if (IsCurrentPanel (avatarItemPanel) || IsCurrentPanel(endGachaPanel)) {
				SwitchTo (startGachaPanel);
			} else if (IsCurrentPanel(creditExchageView)) {
				OnCancel ();
			} else if (IsCurrentPanel(startGachaPanel)) {
				OnCancel ();
			}
		}

		/// <summary>
		/// True only for an active panel whose Animator base layer is in "Base.Show"; panels
		/// without an Animator, or partway through a Show/Hide transition, never count.
		/// </summary>
		private bool IsCurrentPanel(GameObject panel)
		{
			if (panel.activeInHierarchy) {
				Animator anim = panel.GetComponent<Animator>();
				if (anim != null) {
					if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Base.Show")) {
						return true;
					}
				}
			} 
			return false;

		}

		public override void Remove ()
		{
			this.currentNode = null;
			this.lastNode = null;
		}

		/// <summary>
		/// The result sprite reference is dropped before UnloadUnusedAssets so that Unity can treat
		/// the sprite as unused and free it.
		/// </summary>
		public void OnDisable()
		{
			gachaResultItem.sprite2D = null;
			Resources.UnloadUnusedAssets ();
		}


		private bool isCreditUp = false;
		private bool isRateUp = false;
		/// <summary>
		/// The creditUp flag toggles both credit-up nodes. A positive rateUpAvatar selects a
		/// feature animation and a name, and a nonzero rateUpTheme then overrides the animation,
		/// shows the rate-up node and hides the announcement. When both values are 0, the
		/// "gacha_normal" animation plays.
		/// </summary>
		public void SetActivity(bool creditUp, int rateUpAvatar, int rateUpTheme, string rateUpAvtName)
		{
			isCreditUp = creditUp;
			creditUpNode1.SetActive (creditUp);
			creditUpNode2.SetActive (creditUp);

			isRateUp = rateUpAvatar > 0;
			rateUpNode.SetActive (isRateUp);
			int id = 0;
			if (isRateUp) {
                // Only the last two digits count, e.g. 103 gives id 2, which selects
                // "gacha_pengin_feature" and the text key "gacha_event_avatar_2"; ids outside 0 to
                // 4 keep the current animation but still set the name.
                id = (rateUpAvatar % 100) - 1;
                switch (id) {
                case 0:
                    gachaRateUp.state.SetAnimation(0, "gacha_shirokuma_feature", true);
                    break;
                case 1:
                    gachaRateUp.state.SetAnimation(0, "gacha_tokage_feature", true);
                    break;
                case 2:
                    gachaRateUp.state.SetAnimation(0, "gacha_pengin_feature", true);
                    break;
                case 3:
                    gachaRateUp.state.SetAnimation(0, "gacha_tonkatu_feature", true);
                    break;
                case 4:
                    gachaRateUp.state.SetAnimation(0, "gacha_neko_feature", true);
                    break;
                }
				rateUpAvatarName.text = ModelInstance.Instance.localizationService.GetText ("gacha_event_avatar_" + id);
				rateUpAvatarName.gameObject.SetActive (true);
			} else if(rateUpTheme == 0){
                gachaRateUp.state.SetAnimation(0, "gacha_normal", true);
			    
			}
			// Without a theme the method returns here, so the announcement stays as it was.
			if (rateUpTheme == 0) {
				return;
			}
			id = rateUpTheme;
			rateUpNode.SetActive (true);
            gachaRateUp.state.SetAnimation(0, "gacha_theme&limited", true);
			rateUpThemeName.text = ModelInstance.Instance.localizationService.GetText ("gacha_event_theme_" + id);
			rateUpThemeName.gameObject.SetActive (true);

			announcement.SetActive (false);
		}

        /// <summary>
        /// When both prices are nonzero and differ, the original price is shown, the coin cost is
        /// moved down by 20 and the sale node appears. Each button is then set to Normal or
        /// Disabled by comparing its balance, e.g. coin 90 against cost 100 disables the coin
        /// button. checkHasNewItem is invoked without a null check, so it needs a subscriber before
        /// this runs.
        /// </summary>
        void RefreshGachBtn()
        {
			if (originCost != 0 && cost != 0) {
				discountCost.text = originCost.ToString ();
				discountCost.gameObject.SetActive (originCost != cost);
				if (originCost != cost) {
					oriCoinCost.transform.localPosition = new Vector3 (0f, -20f, 0f);
					saleNode.SetActive (true);
				}
			}
            currencyGachaBtn.gameObject.SetActive(true);
            ticketGachaBtn.gameObject.SetActive(true);
            costLabel.text = cost.ToString();
            ticketCostLabel.text = ticket_cost_str;
            costDiamondLabel.text = costDiamond.ToString();
            if(coin >= cost)
                currencyGachaBtn.SetState(UIButtonColor.State.Normal, true);
            else
                currencyGachaBtn.SetState(UIButtonColor.State.Disabled, true);
            if(diamond >= costDiamond)
                diamondGachaBtn.SetState(UIButtonColor.State.Normal, true);
            else
                diamondGachaBtn.SetState(UIButtonColor.State.Disabled, true);
            if (ticket >= ticket_cost)
                ticketGachaBtn.SetState(UIButtonColor.State.Normal, true);
            else
                ticketGachaBtn.SetState(UIButtonColor.State.Disabled, true);
			checkHasNewItem();
        }

		/// <summary>
		/// The start bar gets the final value with no delta, while the end and repeat bars get the
		/// base and the delta separately, e.g. total 40 and delta 20 give (60, 0) versus (40, 20).
		/// </summary>
		public void RefreshProgressBar(int total, int delta){
			progressBar.RefreshProgressBar (total + delta, 0, 100);
			progressBarEnd.RefreshProgressBar (total, delta, 100);
			progressBarRepeat.RefreshProgressBar (total, delta, 100);
		}

		public void ResetGacha()
		{
			endLight.SetActive(false);
			exchangeLight.SetActive(false);
			BackToBase ();
		}

		/// <summary>
		/// Both mode flags are cleared at once so that an earlier draw's mode cannot leak into this
		/// one; DelayCurrencyGacha sets the coin flag later. Without enough coins the shop event
		/// fires instead. A tracking failure is only logged, so a draw that has already started
		/// goes on.
		/// </summary>
		public void CurrencyGacha()
		{
			NGUIMask.CurrentInstance.LockUI (0.6f);
			this.isCurrencyGacha = false;
			this.isDiamondGacha = false;
			
			if (this.coin >= this.cost)
            {
                StartCoroutine(DelayCurrencyGacha ());
				try{
					Dictionary<string, string> eventValues = new Dictionary<string, string>();
					eventValues.Add("af_quantity", cost.ToString());
					AppsFlyer.trackRichEvent("af_currency_gacha", eventValues );
				}catch(Exception e){
					Debug.LogError("AppsFlyer:trackRichEvent Error");
				}
			}
			else
			{
				onCoinShop();
			}
		}

		/// <summary>
		/// Same flow as CurrencyGacha but checks diamonds, reports a diamond tracking event and
		/// falls back to onDiamondShop.
		/// </summary>
		public void DiamondGacha()
		{
			NGUIMask.CurrentInstance.LockUI (0.6f);
			this.isCurrencyGacha = false;
			this.isDiamondGacha = false;

			if (this.diamond >= this.costDiamond)
			{
				StartCoroutine(DelayDiamondtGacha ());
				try{
					Dictionary<string, string> eventValues = new Dictionary<string, string>();
					eventValues.Add("af_quantity", costDiamond.ToString());
					AppsFlyer.trackRichEvent("af_diamond_gacha", eventValues );
				}catch(Exception e){
					Debug.LogError("AppsFlyer:trackRichEvent Error");
				}
			}
			else
			{
				onDiamondShop();
			}
		}



		/// <summary>
		/// 展示券选择按钮
		/// </summary>
		public void AddGachaTicket(string spriteName, string ticName, string num , int id){
			if(!ticketSelectorPanel.activeInHierarchy){
				ticketSelectorPanel.SetActive(true);	
			}

			GameObject ticket = NGUITools.AddChild(ticketGrid.gameObject, this.ticketPrefab);

			ticket.SetActive(true);
			GachaTicket _gachaTicket = ticket.GetComponent<GachaTicket>();

			_gachaTicket.ticketIcon = spriteName;
			_gachaTicket.ticketName = ticName;
			_gachaTicket.ticketNum = num;
			_gachaTicket.id = id;
			ticket.name = id.ToString();

			ticketGrid.Reposition();
		}

		public void UpdateTicketScrollView(){
			StartCoroutine(DelayUpdateTicketScrollView());
		}

		/// <summary>
		/// Scrollbars are updated 0.3 s after the scroll position is reset.
		/// </summary>
		IEnumerator DelayUpdateTicketScrollView(){
			ticketScrollView.ResetPosition();
			yield return new WaitForSeconds(0.3f);
			ticketScrollView.UpdateScrollbars ();
		}

		/// <summary>
		/// 隐藏券按钮，无作用，仅隐藏
		/// </summary>
		public void CloseTicketSelector(){
			NGUITools.DestroyChildren (ticketGrid.transform);
			ticketSelectorPanel.SetActive(false);
		}

		/// <summary>
		/// The mode flags stay as TicketGacha left them, so DelayTicketGacha keeps both false, and
		/// because the ticket id is above zero DelayGachaDone raises onGachaSpecialDone.
		/// </summary>
		public void OnStartSpecialTicket(GachaTicket ticket){

			NGUIMask.CurrentInstance.LockUI (0.6f);
			this.currentSpecialTicket = ticket.id;

			StartCoroutine(DelayTicketGacha ());
			CloseTicketSelector ();
		}

		/// <summary>
		/// With any special tickets the list opens and nothing is drawn yet; otherwise the ordinary
		/// ticket balance decides between drawing and outOfTicket.
		/// </summary>
		public void TicketGacha()
		{
			NGUIMask.CurrentInstance.LockUI (0.6f);
			this.isCurrencyGacha = false;
			this.isDiamondGacha = false;

			if(specialTicketNum > 0){
				onShowGachaTicketList();
				return;
			}

			if (this.ticket >= this.ticket_cost)
			{
				StartCoroutine(DelayTicketGacha ());
			}
			else
			{
				outOfTicket();
			}
		}
			

		/// <summary>
		/// SetState(2) is STATE_ANI, which runs this callback before starting the TAP animation, so
		/// the flags are already set when the draw begins.
		/// </summary>
		IEnumerator DelayCurrencyGacha(float delay=0.0f)
		{
			yield return new WaitForSeconds(delay);
			SetState (2, ()=>{
				this.isCurrencyGacha = true;
				this.isDiamondGacha = false;
			});
		}

		IEnumerator DelayTicketGacha(float delay=0.0f)
		{
			yield return new WaitForSeconds(delay);
			SetState (2, ()=>{
				this.isCurrencyGacha = false;
				this.isDiamondGacha = false;
			});
		}
		IEnumerator DelayDiamondtGacha(float delay=0.0f)
		{
			yield return new WaitForSeconds(delay);
			SetState (2, ()=>{
				this.isCurrencyGacha = false;
				this.isDiamondGacha = true;
			});
		}
		public void StartGacha(float delayTime=0.0f)
		{
			StartCoroutine (DelayGachaDone (delayTime));
		}
			
		/// <summary>
		/// The sprite is loaded from "Gacha/" plus the name of the animation's body layer; the old
		/// sprite is released first so that the unload can free it.
		/// </summary>
		void AddGachaResultSprite(IAvatarAnimation ani)
		{
			gachaResultItem.sprite2D = null;
			Resources.UnloadUnusedAssets ();
			IAnimationLayer layer = ani.GetAnimationLayerByItemID (AvatarAnimation.BODY_ITEM_ID);
			Sprite sp = (Sprite)calmefen.ResourcesEx.LoadResourcesOrLocal (("Gacha/" + layer.animationName), typeof(Sprite));
			gachaResultItem.sprite2D = sp;
		}

		/// <summary>
		/// A repeat item (isExist) shows the back button and the repeat animation. A new item shows
		/// the happiness button and either the avatar unlock animation or a plain input lock, runs
		/// doneCbk, and refreshes the bars. In both cases the result sprite and end light appear
		/// after 0.7 s.
		/// </summary>
		public void RefreshGachaEnd(bool isExist, IAvatarItem item, string itemName, bool isNewAvatar, int avatarID, string itemDesc, string newAvatarThemeName, System.Action doneCbk = null)
		{
			audioService.Play (AudioId.GachaResult);
			// E.g. total 80 and delta 20 reach 100 and disable draw-again.
			if (progressTotal + progressDelta >= 100) {
				gachaAgainBtn.isEnabled = false;
			} else {
				gachaAgainBtn.isEnabled = true;
			}

			endLight.SetActive(false);
			gachaResultItem.sprite2D = null;
			SetState (1, null);
			itemNameLabel.text = itemName;
			NGUITools.LoadNGUITexture ("AvatarScreenItems/" + item.icon_name, itemTexture);
			if (isNewAvatar) {
				Sprite sp = (Sprite)calmefen.ResourcesEx.LoadResourcesOrLocal (GACHA_UNLOCK_AVATAR + avatarID, typeof(Sprite));
				unlock_avatar_head.sprite2D = sp;
				unlock_avatar_theme_label.text = newAvatarThemeName;
			}
			descLabel.text = itemDesc;
			if(isExist){
				happinessDetailBtn.SetActive(false);
				backBtn.SetActive(true);
				newItemTip.gameObject.SetActive(false);
				StartCoroutine(PlayRepeatAvatarAnimation());
			}
			else{
				happinessDetailBtn.SetActive(true);
				backBtn.SetActive(false);
				newItemTip.gameObject.SetActive(true);
				if(isNewAvatar){
					StartCoroutine(PlayUnlockAvatarAnimation());
				}
				else{
					NGUIMask.CurrentInstance.LockUI(gotNewItemLockTime);
				}
				if(doneCbk != null){
					doneCbk();
				}
				RefreshProgressBar(progressTotal, progressDelta);
			}
			StartCoroutine(DelayPlayEndLight(item));
		}

		/// <summary>
		/// Items whose anim is 0 show no result sprite, but the end light still turns on.
		/// </summary>
		IEnumerator DelayPlayEndLight(IAvatarItem item)
		{
			yield return new WaitForSeconds(0.7f);
			if (item != null) {
				if (item.anim != 0) {
					IAvatarAnimation animation = avatarAnimationList.GetAnimationByID (item.anim);
					AddGachaResultSprite (animation);
				}
			}
			endLight.SetActive(true);
		}

		/// <summary>
		/// Timing values, set in the inspector, for locks, delays and play lengths of the
		/// end-screen animations.
		/// </summary>
		public float gotNewItemLockTime;
		public float repeatAnimationDelay;
		public float repeatAnimationPlayTime;
		public float repeatAnimationLockTime;
		public float unlockAvatarAniLockTime;
		public float unlockAvatarAniDelay;
		public float unlockAvatarAniPlayTime;

		/// <summary>
		/// Values accepted by SetState; STATE_ANI and STATE_SCOREUP are also written to the gacha
		/// animator's "state" parameter, and the value 4 is written there after the opening
		/// animation.
		/// </summary>
		public const int STATE_START = 0;
		public const int STATE_END = 1;
		public const int STATE_ANI = 2;
		public const int STATE_SCOREUP = 3;

		public int skipFrame;
		public float repeat2ExchangeDelay;
		public float newItem2ExchangeDelay;
		public float newAvatar2ExchangeDelay;
		public float exchangeMCDelay;
		public float itemAnimationDelay;
		public float itemIntervalDelay;
		public Animation exchange_desc_2;

		/// <summary>
		/// For the repeat animation's duration the end bar is swapped for the repeat bar;
		/// afterwards the end bar returns and the bars are refreshed with the current progress.
		/// </summary>
		IEnumerator PlayRepeatAvatarAnimation()
		{
			NGUIMask.CurrentInstance.LockUI (repeatAnimationLockTime);
			yield return new WaitForSeconds(repeatAnimationDelay);
			repeat_unlock_panel.SetActive (true);
			yield return new WaitForSeconds (0.3f);
			progressBarEnd.gameObject.SetActive (false);
			progressBarRepeat.gameObject.SetActive (true);
			this.repeatitemAnimation.gameObject.SetActive(true);
			yield return new WaitForSeconds (repeatAnimationPlayTime);
			this.repeatitemAnimation.gameObject.SetActive(false);
			progressBarEnd.gameObject.SetActive (true);
			progressBarRepeat.gameObject.SetActive (false);
			repeat_unlock_panel.SetActive (false);
			RefreshProgressBar(progressTotal, progressDelta);
			yield return new WaitForSeconds (2f);
		}

		IEnumerator PlayUnlockAvatarAnimation()
		{
			NGUIMask.CurrentInstance.LockUI (unlockAvatarAniLockTime);
			yield return new WaitForSeconds (unlockAvatarAniDelay);
			repeat_unlock_panel.SetActive (true);
			yield return new WaitForSeconds (0.3f);
			this.unlockAvatarAnimation.gameObject.SetActive(true);
			yield return new WaitForSeconds (unlockAvatarAniPlayTime);
			this.unlockAvatarAnimation.gameObject.SetActive(false);
			repeat_unlock_panel.SetActive (false);
        
		}
		/// <summary>
		/// Must run before the screen is used: it hooks the GAF stop handler, resets the start
		/// panel's scale and colour, points both node references at it, hides the other panels and
		/// refreshes the buttons.
		/// </summary>
		public override void Refresh()
		{				
			exchangeMaxAniamtion.on_stop_play += PlayExchangeItemAnimation;
			startGachaPanel.SetActive (true);
			ResetState (this.startGachaPanel);
			this.currentNode = this.startGachaPanel;
			this.lastNode = this.startGachaPanel;
			endGachaPanel.SetActive (false);
			creditExchageView.SetActive (false);
			RefreshGachBtn ();

		}

		public void RefreshShowAvatar(ICharacterInfo avatar, List<IAvatarItem> items, IAvatarAnimation animation)
		{
		}

		/// <summary>
		/// 移除一个GameObject作用域下的所有子类的spin Animation
		/// </summary>
		private void RemoveOldSkeletonAnimation(GameObject gameObj)
		{
			for(int i=0; i<gameObj.transform.childCount; ++i){
				Transform childT = gameObj.transform.GetChild( i );
				Destroy( childT.gameObject );
			}
		}

		/// <summary>
		/// Returns to the start panel after 10 s; SetState stops it by name when entering the start
		/// or animation state.
		/// </summary>
		IEnumerator DelayResetGacha()
		{
			yield return new WaitForSeconds (10);
			SetState (STATE_START, null);
		}
		/// <summary>
		/// STATE_START refreshes the buttons, switches to the start panel and clears the avatar.
		/// STATE_END switches to the end panel. STATE_ANI runs doneAction at once and loops the TAP
		/// animation. STATE_SCOREUP switches to the avatar score panel. Unknown values do nothing.
		/// </summary>
		public void SetState(int state, System.Action doneAction)
		{
			switch (state) {
			case STATE_START: 
				StopCoroutine ("DelayResetGacha");
				RefreshGachBtn ();
				SwitchTo (startGachaPanel, doneAction);
				gachaResultItem.sprite2D = null;
				NGUITools.DestroyChildren (avatarContainer.transform);
				break;
			case STATE_END: 
				gachaResultItem.sprite2D = null;
				SwitchTo (endGachaPanel, doneAction);
				break;
			case STATE_ANI:
				gachaResultItem.sprite2D = null;
				StopCoroutine ("DelayResetGacha");
				if (doneAction != null) {
					doneAction ();
				}
				gachaAnimator.SetInteger (STATE, 1);
				gachaMC.state.SetAnimation (0, "TAP", false);
				// Replay restarts TAP on every completion, so TAP loops until TapSwfMC swaps the
				// handler.
				gachaMC.state.Complete += Replay;
				break;
			case STATE_SCOREUP: 
				SwitchTo (avatarItemPanel, doneAction);
				gachaResultItem.sprite2D = null;
				break;
			}
		}
			
		void Replay (Spine.AnimationState state, int index, int loopcount)
		{
			audioService.Play (AudioId.GachaStart);
			gachaMC.state.SetAnimation (0, "TAP", false);
		}

		/// <summary>
		/// Time in seconds into the opening track at which the result is revealed.
		/// </summary>
		public float skipTime = 10.6f;
		/// <summary>
		/// Only acts before skipTime; jumping the track time to skipTime and removing the handlers
		/// in DelaySwfEnd keeps OnFrameTrigger from calling StartGacha a second time.
		/// </summary>
		public void SkipSwfMC()
		{
			if (gachaMC.state.GetCurrent (0).Time < skipTime) {
				gachaAnimator.SetInteger (STATE, STATE_SCOREUP);
				StartCoroutine (DelaySwfEnd ());
				gachaMC.state.GetCurrent (0).time = skipTime;
				StartGacha ();
			}
		}

		/// <summary>
		/// Input is locked for 0.7 s and the open sound is queued 1.1 s ahead. Replay is swapped
		/// for SwfEnd so that the opening animation plays once, and OnFrameTrigger watches for
		/// skipTime.
		/// </summary>
		public void TapSwfMC()
		{
			NGUIMask.CurrentInstance.LockUI (0.7f);
			Loom.QueueOnMainThread (()=>{
				audioService.Play(AudioId.GachaOpen);
			},1.1f);
			gachaAnimator.SetInteger (STATE, STATE_ANI);

			gachaMC.state.SetAnimation (0,"anime",false);
			gachaMC.state.Complete -= Replay;
			gachaMC.state.Complete += SwfEnd;
			gachaMC.state.TimeTo += OnFrameTrigger;
		}



		/// <summary>
		/// Unsubscribes itself before calling StartGacha, so the result is requested once even
		/// though TimeTo keeps firing.
		/// </summary>
		private void OnFrameTrigger(Spine.AnimationState state, int index, float time)
		{
			if (gachaMC.state == state) {
				if (time >= skipTime) {
					gachaMC.state.TimeTo -= OnFrameTrigger;
					gachaAnimator.SetInteger (STATE, STATE_SCOREUP);
					StartGacha ();
				} 
			}
		}

		private void SwfEnd(Spine.AnimationState state, int index, int loopcount)
		{
			StartCoroutine (DelaySwfEnd2 (0.2f));
		}

		/// <summary>
		/// The handlers are removed before the wait, so the animation finishing during the 2 s
		/// cannot also start DelaySwfEnd2.
		/// </summary>
		IEnumerator DelaySwfEnd()
		{
			gachaMC.state.Complete -= SwfEnd;
			gachaMC.state.Complete -= Replay;
			gachaMC.state.TimeTo -= OnFrameTrigger;
			yield return new WaitForSeconds (2.0f);
			gachaAnimator.SetInteger (STATE, 4);
		}

		IEnumerator DelaySwfEnd2(float delay)
		{
			gachaMC.state.Complete -= SwfEnd;
			gachaMC.state.Complete -= Replay;
			gachaMC.state.TimeTo -= OnFrameTrigger;
			yield return new WaitForSeconds (delay);
			gachaAnimator.SetInteger (STATE, 4);
		}
		/// <summary>
		/// Coins and ordinary tickets are deducted locally, e.g. coin 500 and cost 100 leave 400,
		/// while diamonds are not. A balance that fell short in the meantime raises no event, but
		/// the buttons are refreshed either way.
		/// </summary>
		IEnumerator DelayGachaDone(float delayTime = 0.0f)
		{
			yield return new WaitForSeconds (delayTime);
			if (isCurrencyGacha) {
                if (coin >= cost)
                {
                    coin -= cost;
                    onGachaDone(true, false);
                }
			} else if (isDiamondGacha) {
				if (diamond >= costDiamond) {
					onGachaDone(false, true);
				}
			}else {
				if(currentSpecialTicket > 0){
					onGachaSpecialDone(currentSpecialTicket);
				}else if (currentSpecialTicket == 0 && ticket >= ticket_cost) {
					ticket -= ticket_cost;
					onGachaDone(false, false);
				}
			}
            RefreshGachBtn();
		}

		/// <summary>
		/// 关闭Gacha界面
		/// </summary>
		public void OnCancel()
		{
			NGUIMask.CurrentInstance.LockUI (0.6f);
			StartCoroutine (DelayInvoke (this.onCancel, 0.2f));
		}

		/// <summary>
		/// Only items is used; the two flags are not read.
		/// </summary>
		public void RefreshCreditExchange(IAvatarItem[] items, bool isNewItem, bool isNewAvatar)
		{
			StartCoroutine (DelayRefreshCreditExchange(items));
		}
		/// <summary>
		/// Hides the item animations and light, switches to the exchange panel, then fills up to
		/// creditExchageItems.Length textures and hides the rest. The shown ids are saved
		/// comma-joined under "LastExchangeRandomItems", e.g. ids 12, 7 and 30 give "12,7,30". The
		/// clip plays from frame 1, and the item animations appear one by one.
		/// </summary>
		IEnumerator DelayRefreshCreditExchange(IAvatarItem[] items)
		{
			for (int i = 0; i < exchangeItemsAnimation.Length; i++) {
				exchangeItemsAnimation [i].gameObject.SetActive (false);
			}
			exchange_desc_2.gameObject.SetActive (false);
			exchangeLight.SetActive (false);

			SwitchTo (creditExchageView);
			gachaResultItem.sprite2D = null;
			NGUITools.DestroyChildren (avatarContainer.transform);
			yield return new WaitForSeconds (0.6f);
			exchangeLight.SetActive (true);
			exchangeMaxAniamtion.gameObject.SetActive(true);

			yield return new WaitForSeconds (exchangeMCDelay);

			string randomItems = "";
			for(int i=0; i<creditExchageItems.Length; ++i )
			{
				UITexture texture = creditExchageItems [i];
				if (i < items.Length) {
					IAvatarItem item = items [i];
					texture.gameObject.SetActive (true);
					NGUITools.LoadNGUITexture ("AvatarScreenItems/" + item.icon_name, texture);

					texture.name = item.id.ToString();
					if(i == 0){
						randomItems += item.id.ToString();
					}
					else
					{
						randomItems = randomItems + "," + item.id.ToString();
					}
				}
				else{
					texture.gameObject.SetActive (false);
				}
			}
			PlayerPrefs.SetString("LastExchangeRandomItems", randomItems);
			PlayerPrefs.Save ();
			exchangeMaxAniamtion.gotoAndPlay(1);

			yield return new WaitForSeconds (itemAnimationDelay);
			for (int i = 0; i < exchangeItemsAnimation.Length && i < items.Length; i++) {
				exchangeItemsAnimation [i].gameObject.SetActive (true);
				yield return new WaitForSeconds (itemIntervalDelay);
			}

			exchange_desc_2.gameObject.SetActive (true);
		}

		/// <summary>
		/// After the first full play, each stop jumps back to frame 40, so playback keeps looping
		/// from there.
		/// </summary>
		void PlayExchangeItemAnimation(GAFInternal.Core.IGAFMovieClip mc)
		{
			exchangeMaxAniamtion.gotoAndPlay (40);
		}

		/// <summary>
		/// 点击Credit Ex
		/// </summary>
		public void OnClickCreditItem(GameObject itemObj)
		{
			try{
				int itemId = int.Parse(itemObj.name.Trim());
				RefreshProgressBar (0, 0);
				onCreditExchange (itemId);
			}catch(Exception e){
				
			}
		}

		/// <summary>
		/// 点击On Click Item Talk
		/// </summary>
		public void OnClickItemTip(GameObject itemObj, GameObject itemTip)
		{
			int index = 1;
			int itemId = int.Parse(itemObj.name.Trim());
			switch (itemTip.name) {
			case "TipBt1":
				index = 1;
				break;
			case "TipBt2":
				index = 2;
				break;
			case "TipBt3":
				index = 3;
				break;
			}
			onClickItemTip (itemId, index);
		}

		/// <summary>
		/// 显示Item提示
		/// </summary>
		public void ShowItemTip(int index, string itemName,string themeName, List<string> scoreUp, int avatar_id)
		{
			itemTip.Set (itemName, themeName);
			itemTip.SetScoreUp (scoreUp);
			itemTip.gameObject.SetActive (true);
			itemTip.SetAvatar (avatar_id);
			itemTip.ShowArrow(index);
		}

		/// <summary>
		/// 关闭Item提示
		/// </summary>
		public void HideItemTip()
		{
			itemTip.gameObject.SetActive (false);
		}

		/// <summary>
		/// 回到Base
		/// </summary>
		public void BackToBase()
		{
			if (this.currentNode == this.startGachaPanel){
				return;
			}
			StartCoroutine(this.SwitchWindow(currentNode, startGachaPanel,null));
			this.lastNode = this.currentNode;
			this.currentNode = this.startGachaPanel;

			checkHasNewItem();

		}

		/// <summary>
		/// Buttons the on click.
		/// </summary>
		public void OnClickAnnouncementButton()
		{	

			setAnnouncementPanel();
			ShowWindow (this.announcement);
			announcement.transform.GetChild (0).Find ("Scroll").gameObject.SetActive (false);
			StartCoroutine (SetScrollActive ());
		}

		private IEnumerator SetScrollActive()
		{
			yield return new WaitForSeconds (0.2f);
			announcement.transform.GetChild (0).Find ("Scroll").gameObject.SetActive (true);
		}

		/// <summary>
		/// Closes the announcement button.
		/// </summary>
		public void OnCloseAnnouncementButton()
		{
			NGUITools.DestroyChildren(announcementGrid.transform);
			HideWindow (this.announcement);

		}

		public void setAnnouncementPanel()
		{
			onSetAnnouncementPanel (announcementGrid, announcementItem);
		}

		/// <summary>
		/// The node references change right away while the animation runs over about 0.3 s, so
		/// currentNode can already name a panel that IsCurrentPanel does not yet report.
		/// </summary>
		public void SwitchTo(GameObject newNode, System.Action showAction = null)
		{
			exchangeLight.SetActive (false);
			endLight.SetActive(false);
			StartCoroutine(this.SwitchWindow(currentNode, newNode, showAction));
			this.lastNode = this.currentNode;
			this.currentNode = newNode;
		}

		/// <summary>
		/// The hide step is skipped only when moving from the start panel to itself. Reopening
		/// GachaEnd from GachaEnd waits an extra 0.5 s. A normal switch takes hide, 0.2 s, show,
		/// 0.1 s, then showAction.
		/// </summary>
		IEnumerator SwitchWindow(GameObject oldNode, GameObject newNode, System.Action showAction)
		{
			if (oldNode != newNode || newNode.name != "GachaStart") {
				TriggerAnimation (oldNode, ANIMATION_STATE_TRIGGER_HIDE);
				yield return new WaitForSeconds (0.2f);
			}

			if (oldNode == newNode) {
				if (newNode.name == "GachaEnd") {
					yield return new WaitForSeconds (0.5f);
				}
			}
			TriggerAnimation (newNode, ANIMATION_STATE_TRIGGER_SHOW);
			yield return new WaitForSeconds (0.1f);
			if (showAction != null)
				showAction ();
		}

		private void ShowWindow(GameObject node)
		{
			TriggerAnimation (node, ANIMATION_STATE_TRIGGER_SHOW);
		}

		private void HideWindow(GameObject node)
		{
			TriggerAnimation (node, ANIMATION_STATE_TRIGGER_HIDE);
		}

		private void ResetState(GameObject obj)
		{
			obj.transform.localScale = Vector3.one;
			UIWidget widget = obj.GetComponent<UIWidget>();
			if(widget) {
				widget.color = Color.white;
			}
		}

		private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
		private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";

		/// <summary>
		/// Objects without an Animator are left alone and not even activated. Both triggers are
		/// reset so that a queued opposite trigger cannot fire after the one set now.
		/// </summary>
		private void TriggerAnimation(GameObject obj, string trigger)
		{
			Animator animator = obj.GetComponent<Animator>();
			if (animator == null) return;
			obj.SetActive (true);
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
			animator.SetTrigger(trigger);
		}

		/// <summary>
		/// all_out disables every draw button and the progress bar and shows the sold-out node.
		/// </summary>
		public void SetSellUp(bool all_out)
		{
			currencyGachaBtn.isEnabled = !all_out;
			ticketGachaBtn.isEnabled = !all_out;
			diamondGachaBtn.isEnabled = !all_out;
			progressBar.SetEnable (!all_out);
			sellUpNode.SetActive (all_out);
		}

		/// <summary>
		/// Raises onCheckCreditExchange after the given delay.
		/// </summary>
		IEnumerator DelaySwitchToStart(float delayTime)
		{
			yield return new WaitForSeconds (delayTime);
			onCheckCreditExchange ();
		}

		/// <summary>
		/// Deletes the GAF.
		/// </summary>
		/// <param name="mc">Mc.</param>
		public void DeleteGAF(GAF.Core.GAFMovieClip mc){
			if (mc != null) {
				DestroyImmediate(mc.gameObject);
				mc = null;
			}
		}

		/// <summary>
		/// Destroys all GAF.
		/// </summary>
		public void DestroyAllGAF(){
			DeleteGAF(exchangeMaxAniamtion);
		}
		/// <summary>
		/// Ons the destroy.销毁删除的动画
		/// </summary>
		private void OnDestroy()
		{
			ResourcesReloadManager.RemoveAllGafMovies(gameObject);
		}
		public event System.Action<string> onRefreshAvatar;
		public event System.Action onRefreshScoreUp;

		public UILabel themeNameLabel;
		public GameObject avatarContainer;
		public GachaItemScoreUp normalScoreUp;
		public GachaItemScoreUp skillScoreUp;
		public GachaItemScoreUp chargeSpeedUp;
		public Animator flyStartAniamtor;
		public Animator stampAnimator;
		public UILabel totalScoreLabel;
		public GameObject scoreUpSprite;
		public UITexture bgTexture;

		public string themeName
		{
			set
			{
				themeNameLabel.text = value;
			}
		}
		/// <summary>
		/// Puts the star and stamp animators back to state 0 and clears the shown avatar.
		/// </summary>
		public void Reset()
		{
			flyStartAniamtor.SetInteger (STATE, 0);
			stampAnimator.SetInteger (STATE, 0);

			NGUITools.DestroyChildren (avatarContainer.transform);
		}
		public float playStarFlyDelay;
		public float playUpdateAvatarDelay;
		public float playStampDelay;
		public float playScoreLevelUpDleay;
		public float closeScoreUpdelay;
		/// <summary>
		/// The delays add up one after another. Star flight runs only for a new item, and the stamp
		/// only for a full set; both are started as separate coroutines, so they do not hold up the
		/// sequence that ends with onRefreshScoreUp.
		/// </summary>
		IEnumerator PlayAnimation()
		{

			if (isNewItem) {
				yield return new WaitForSeconds (playStarFlyDelay);
				StartCoroutine (PlayStarFlying ());
			}
			yield return new WaitForSeconds (playUpdateAvatarDelay);
			UpdateAvatarAni ();
			if (isFullSet ) {
				yield return new WaitForSeconds (playStampDelay);
				StartCoroutine (PlayStampAni ());
			}
			yield return new WaitForSeconds (playScoreLevelUpDleay);
			onRefreshScoreUp ();
		}

		IEnumerator PlayStarFlying()
		{
			audioService.Play(AudioId.GachaStar);
			flyStartAniamtor.SetInteger (STATE, 1);
			yield break;
		}
		void UpdateAvatarAni()
		{
			onRefreshAvatar ("combo");
		}

		IEnumerator PlayStampAni()
		{
			stampAnimator.SetInteger (STATE, 1);
			yield break;
		}

		/// <summary>
		/// Errors are only logged when the prefab or animation is missing, and the background still
		/// loads: id is avatarID % 1000, raised to at least 1, so 2005 gives "AvatarBG/5" and 1000
		/// gives "AvatarBG/1".
		/// </summary>
		private void AddAvatarTo(int avatarID, List<int> items, IAvatarAnimation animation, Transform parent, Vector3 scale, int miniID)
		{
			GameObject avatarObj = GetAvatarByID(avatarID);
			if (avatarObj == null) {
				Log.Error ("Gacha result UI avatar prefab null " + avatarID);
			} else if (animation == null) {
				Log.Error ("Gacha result UI avatar animation null " + avatarID);
			} else {
				FrameAnimation frameAni = avatarObj.GetComponent<FrameAnimation> ();
				Dictionary<int, IAnimationLayer> animationLayers = animation.GetFrameAnimation(items, miniID);
				frameAni.SetAnimationLayer(animationLayers, 70, true);
				avatarObj.transform.SetParent (parent);
				avatarObj.transform.localPosition = Vector3.zero;
				avatarObj.transform.localScale = scale;
				avatarObj.gameObject.SetActive (true);
				avatarObj.name = avatarID.ToString();
			}
			int id = Mathf.Max (1, avatarID % 1000);
			NGUITools.LoadNGUITexture ("AvatarBG/" + id, bgTexture);

		}

		private GameObject GetAvatarByID(int id)
		{
			return UnityEngine.Object.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + id) as GameObject);
		}

		/// <summary>
		/// Replaces any avatar already shown and draws the new one at double size.
		/// </summary>
		public void RefreshAvatar(ICharacterInfo avatar, List<int> items, int miniID, IAvatarAnimation animation)
		{
			NGUITools.DestroyChildren (avatarContainer.transform);
			AddAvatarTo(avatar.id,items, animation, avatarContainer.transform, new Vector3(2,2,1),miniID);

		}
		/// <summary>
		/// Name of the integer Animator parameter shared by the gacha, star and stamp animators.
		/// </summary>
		const string STATE = "state";
		private List<int> _oldScoreLevel = new List<int>();
		public List<int> oldScoreLevel{
			set{ _oldScoreLevel = value; }
			get { return _oldScoreLevel; }
		}
		private List<int> _newScoreLevel = new List<int>();
		public List<int> newScoreLevel{
			set{ _newScoreLevel = value; }
			get { return _newScoreLevel; }
		}
		/// <summary>
		/// Needs at least three entries, in the order normal, skill, charge speed.
		/// </summary>
		public void ResetScoreUpView(List<int> oldLevel)
		{
			normalScoreUp.Reset(oldLevel[0]);
			skillScoreUp.Reset(oldLevel[1]);
			chargeSpeedUp.Reset (oldLevel [2]);
		}

		/// <summary>
		/// Animation starts only if some level rose, e.g. old [2,3,1] and new [2,4,1] give a
		/// largest rise of 1; equal or lower levels start nothing. newLevel must be at least as
		/// long as oldlevel.
		/// </summary>
		public void RefreshScoreUp(List<int> oldlevel, List<int> newLevel)
		{
			int maxOffset = 0;
			int maxLevelIndex = -1;//0,0,1,0 中的1
			for (int k = 0; k < oldlevel.Count; k++) {
				int newVal = newLevel[k] - oldlevel[k];
				if (newVal > maxOffset) {
					//弹出升级的UI
					maxOffset = newVal;
					maxLevelIndex++;
				}
			}
			if (maxOffset > 0) {
				StartCoroutine (DelayRefreshScoreUp (oldlevel, newLevel));
			}
		}

		public bool isNewItem { get; set; }
		private bool isFullSet = false;

		public bool isNewAvatar { get; set; }
		private bool isDelayShowExchange = false;

		/// <summary>
		/// The inputs are copied first because oldScoreLevel is then overwritten with
		/// newScoreLevel; if the caller passed oldScoreLevel itself, the copy keeps its start
		/// values. Each row animates on its own component, so the three rows run in parallel.
		/// </summary>
		IEnumerator DelayRefreshScoreUp(List<int> oldlevel, List<int> newLevel)
		{
			List<int> clone = new List<int> ();
			clone.AddRange (oldlevel);
			List<int> clone1 = new List<int> ();
			clone1.AddRange (newLevel);
			oldScoreLevel.Clear ();
			oldScoreLevel.AddRange (newScoreLevel);

			normalScoreUp.StartCoroutine (DelayRefreshEvery(normalScoreUp, clone[0], clone1[0]));
			skillScoreUp.StartCoroutine (DelayRefreshEvery(skillScoreUp, clone[1], clone1[1]));
			chargeSpeedUp.StartCoroutine (DelayRefreshEvery(chargeSpeedUp, clone[2], clone1[2]));
			yield break;
		}

		/// <summary>
		/// LevelUpOver is called only after that row's count-up coroutine has finished.
		/// </summary>
		IEnumerator DelayRefreshEvery(GachaItemScoreUp scoreUpItem, int start, int end)
		{
			yield return scoreUpItem.StartCoroutine (scoreUpItem.AnimatorScoreUp (start, end));
			scoreUpItem.LevelUpOver ();
		}

		/// <summary>
		/// The rows are reset to oldScoreLevel before the panel shows, and PlayAnimation starts 1 s
		/// after the switch.
		/// </summary>
		IEnumerator DelayRefreshAvatarItemScoeUI(float delayTime)
		{
			yield return new WaitForSeconds (delayTime);
			ResetScoreUpView (oldScoreLevel);
			SwitchTo (avatarItemPanel);
			yield return new WaitForSeconds (1f);
			StartCoroutine (PlayAnimation ());
		}

		public float levelUpInterval;
		/// <summary>
		/// Stores the flags that PlayAnimation reads, and formats the sum of the first three new
		/// levels into the label, e.g. 3+2+4 shows 9.
		/// </summary>
		public void RefreshAvatarScorePanel(bool isNewItem, bool isNewAvatar, bool isDelayShowExchange, bool isFullset)
		{
			this.isNewItem = isNewItem;
			this.isNewAvatar = isNewAvatar;
			this.isFullSet = isFullset;
			this.isDelayShowExchange = isDelayShowExchange;
			this.totalScoreLabel.text = ModelInstance.Instance.localizationService.GetText("gachascreen_happiness_detail", new object[] { newScoreLevel [0] + newScoreLevel [1] + newScoreLevel [2]});
		}

		/// <summary>
		/// The listener decides through onCheckCreditExchange what comes after the score panel.
		/// </summary>
		public void BackToStart()
		{
			NGUIMask.CurrentInstance.LockUI (1.5f);
			Reset ();
			onCheckCreditExchange ();
		}

		public void OnOpenScoreUp()
		{
			NGUIMask.CurrentInstance.LockUI (1.0f);
			StartCoroutine (DelayRefreshAvatarItemScoeUI (0));
		}

		/// <summary>
		/// Acts only while the score panel is active; it stops the rows' count-up coroutines before
		/// returning.
		/// </summary>
		public void OnCloseScoreUp()
		{
			if (avatarItemPanel.activeSelf) {
				NGUIMask.CurrentInstance.LockUI (1.0f);
				normalScoreUp.StopAllCoroutines ();
				chargeSpeedUp.StopAllCoroutines ();
				skillScoreUp.StopAllCoroutines ();
				BackToStart ();
			}
		}
	}
}
