/*
 * Drives the screen shown before a level starts. On each RefreshView it builds the title, energy
 * cost, objectives, prepare items, recommended avatar, video-ad button and serial-victory button
 * from the level list, the per-level custom config, user data and activity config. Pressing start
 * checks energy or lives. It then either begins the level at once or, when three prepare items
 * exist, requests a lucky-bonus roll and begins the level once the result signal arrives while
 * waitForBonus is set. BeginLevel deducts energy and saves the user. After a delay it fills the
 * passive skill data from the selected buffs, charges the coins and currency the view holds as
 * cast, and dispatches the loading event. WireUp and TearDown attach and detach the same set of
 * view events and signal listeners.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Alsanor.Foundation.Json;
using EvleRix.Data;
using Pitaya.Services;

namespace TorreDor {
	/// <summary>
	/// Fields below hold state for one showing of the screen; RefreshView and OnHide reset the
	/// parts that must not carry over to the next showing.
	/// </summary>
	public class PreStartMediator : ManagedMediator<IPreStartView> {

		/// <summary>
		/// Screen event dispatched by StartGameLifeSystem when the user still has lives.
		/// </summary>
		const string UI_EVENT_START_GAME = "!Start";
		/// <summary>
		/// Invoked by OnGameLoaded only when non-null; RefreshView and OnHide both reset it to
		/// null.
		/// </summary>
		private System.Action _onGameLoaded = null;
		/// <summary>
		/// Buff id that marks the gold lucky-bonus dice among the selected buffs; it decides the
		/// gold bonus, the free daily bonus and ad saving, and it is kept out of the passive skill
		/// list.
		/// </summary>
		public static int DICE_BUFF_ID = 10999;	
		/// <summary>
		/// Set by StartLuckBonus; OnStartDiceResult begins the level only while this is true and
		/// clears it first, so a roll result arriving after OnHide or RefreshView (both reset it)
		/// is ignored.
		/// </summary>
		private bool waitForBonus = false;
		/// <summary>
		/// Lucky-bonus roll result, or null when the level started without a roll; read by
		/// initPassiveSkillData and AddBoostTracking.
		/// </summary>
		private Custem_Level_Item luckBonus = null;
		/// <summary>
		/// Per-level config loaded in RefreshView; OnSwitcAvatar does nothing until it is set.
		/// </summary>
		private ICustomLevel custom_level;
		/// <summary>
		/// Retry list once the level has stars, first-time list otherwise; a count of three enables
		/// the lucky-bonus roll and the ad button, and index 2 is read as the dice item cost.
		/// </summary>
		private List<Custem_Level_Item> prepareItem;
		/// <summary>
		/// Localized name of the recommended character, set in RefeshRecommend and reused by
		/// OnSwitcAvatar.
		/// </summary>
		private string avatarName;
		/// <summary>
		/// GetBestChar result for the config's best_char; zero or below means no recommendation and
		/// hides the avatar button.
		/// </summary>
		private int best_char;
		/// <summary>
		/// Server-adjusted time when an ad watch was confirmed; written to the user only by
		/// SaveAdDateTime.
		/// </summary>
		private DateTime tmplastVedioAdDateTime_4 = DateTime.Now;
		
		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public GameLoadedSignal gameLoaded { get; set; }

		[Inject]
		public LevelToObjectivesSignal levelToObjectives { get; set; }
		
		[Inject]
		public IBuyEnergyEnvironment buyEnergyEnvironment { get; set; }

		[Inject]
		public IBuyLivesEnvironment buyLivesEnvironment { get; set; }	
		
		[Inject]
		public IBuyCoinEnvironment buyCoinEnvironment { get; set; }	

		[Inject]
		public IImageCachingService imageCachingService { get; set; }

		[Inject]
		public IRoundStats roundStats  { get; set; }

		[Inject]
		public ISettings settings  { get; set; }

		[Inject]
		public IGame game  { get; set; }

		[Inject] 
		public IEnergy energy { get; set; }

		[Inject] 
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public IThemeLevelList themeList { get; set; }

		[Inject]
		public ISkillDic skillDic { get; set; }

		[Inject]
		public IAvatarItemDic itemDic { get; set; }

		[Inject]
		public ICustomLevelDic customLevelDic { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound passiveSkillData { get; set; }

		[Inject]
		public IBuffDic buffDic { get; set; }

		[Inject]
		public LuckyBonusResultSignal diceResult { get; set; }

		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }

		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }

		[Inject]
		public CommonSignal commonSignal { get; set; }

		[Inject]
		public ILocalizationService localizationService{ get; set; }

		[Inject]
		public ICharacterInfoList characterInfoList{ get; set; }

		[Inject]
		public ICommonArgs commonArgs{ get; set; }
		
		/// <summary>
		/// Same interface as pitayaService; under this name the class reads nowDate and serverDate,
		/// pushes logs and syncs the economy, while pitayaService serves ad timing and server-date
		/// refresh.
		/// </summary>
		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public IAvatarAnimationList avatarAnimations{ get; set; }

		[Inject]
		public IAvatarItemDic avatarItemDic { get; set; }

		[Inject]
		public IMiniCharDic miniChars { get; set; }

		[Inject]
		public GetLuckyBonusSignal getLuckyBonus{ get; set; }

		[Inject]
		public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set;}

		[Inject]
		public CommonTutorialSignal commonTutorialSignal { get; set; }

		[Inject]
		public PlayUIAnimationSignal playUIAnimationSignal { get; set; }

		[Inject]
		public UpdateAvatarProfileSignal updateAvatarProfileSignal { get; set; }

		[Inject]
		public IDiceBuffDic diceBuffDic { get; set; }

		[Inject]
		public TrackBoostSignalCrossContex trackBoostSignal { get; set; }

		[Inject]
		public TrackFunnelSignal trackFunnel { get; set; }

		[Inject]
		public IUIState uiState { get; set; }
		
		[Inject]
		public UpdateFightAvatarSignal updateFightAvatarSignal { get; set; }
		[Inject]
		public IAchievementsService achivementService { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }

		[Inject]
		public MissionDoneSignal missionDone { get; set; }

		[Inject]
		public IAdConfigDic adConfigDic { get; set; }

		[Inject]
		public IPitayaService pitayaService { get; set; }

		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

		[Inject]
		public ISerialVictoryRewardConfigList serialVictoryRewardConfigList { get; set; }
		[Inject]
		public ISerialVictoryBoxConfigList serialVictoryBoxConfigList { get; set; }
		[Inject]
		public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }

		/// <summary>
		/// A handler added here must also be removed in TearDown, or it would run again after the
		/// mediator is wired a second time.
		/// </summary>
		protected override void WireUp() {

			view.onStart += StartGame;
			view.onCancel += Cancel;
			view.onAvatar += OpenAvatar;
			view.onDice += OnDice;
			view.onBuyCurrency += OnBuyCurrency;
			view.onBuyCoin += OnBuyCoin;
			view.onUpdateUI += OnUpdateUI;
			view.onSwitchAvatar += OnSwitcAvatar;
			view.onVedioAdFinish += OnVedioAdFinish;
			view.onShowVedioAd += OnShowVedioAd;
			// Delivers the lucky-bonus roll that OnStartDiceResult turns into BeginLevel.
			diceResult.AddListener(OnStartDiceResult);
			gameLoaded.AddListener(OnGameLoaded);
			// Keeps the shown balances in step on every app UI update, including the one
			// BeginLevel dispatches.
			updateAppUI.AddListener( SyncCoinCurrency);
			updateFightAvatarSignal.AddListener(OnUpdateFightAvatar);
			view.onSNSShareTest += OnSNSShareTest;
			view.onSerialRePre += OnSerialRePre;
			view.onSerialBoxPre += OnSerialBoxPre;
		}

		/// <summary>
		/// Mirrors WireUp one for one.
		/// </summary>
		protected override void TearDown() {
			view.onStart -= StartGame;
			view.onCancel -= Cancel;
			view.onAvatar -= OpenAvatar;
			view.onDice -= OnDice;
			view.onBuyCurrency -= OnBuyCurrency;
			view.onBuyCoin -= OnBuyCoin;
			view.onUpdateUI -= OnUpdateUI;
			view.onSwitchAvatar -= OnSwitcAvatar;
			view.onVedioAdFinish -= OnVedioAdFinish;
			view.onShowVedioAd -= OnShowVedioAd;
			gameLoaded.RemoveListener(OnGameLoaded);
			diceResult.RemoveListener(OnStartDiceResult);
			updateAppUI.RemoveListener( SyncCoinCurrency);
			updateFightAvatarSignal.RemoveListener(OnUpdateFightAvatar);
			view.onSNSShareTest -= OnSNSShareTest;
			view.onSerialRePre -= OnSerialRePre;
			view.onSerialBoxPre -= OnSerialBoxPre;
		}

		/// <summary>
		/// Clears earlier share state before setting the local picture path and fixed description,
		/// then opens the share screen through a screen-id-prefixed event.
		/// </summary>
		private void OnSNSShareTest(string path)
		{
			uiState.snsShareState.Reset();
			uiState.snsShareState.localSharePicPath = path;
			uiState.snsShareState.sharedesc = "evlerix text";
			managedViewEvent.Dispatch(_screenId + "!ShowSNSShare");
		}
		
		/// <summary>
		/// Order matters here: InitCustomLevel must copy the config energy before GetRequiredEnergy
		/// reads it, and prepareItem must be chosen before RefeshBuffItems and the ad check read
		/// it.
		/// </summary>
		public override void RefreshView()  {

			// Clears any ad confirmed during a previous showing, so SaveAdDateTime and
			// StartLuckBonus do not see it.
			view.isAdOpen = false;
			// While a loading handler exists the view stays hidden and the menu sound is skipped.
			if(LoadingHandler.CurrentInstance != null)  {
				view.HideWhenLoading();
			} else {
				view.ShowAfterLoading();
				audioService.Play(AudioId.MenuAppearance, true);
			}
			
			// Drops any pending callback or bonus wait left from an earlier showing.
			_onGameLoaded = null;
			waitForBonus = false;
			// The first matching level type sets the title; event levels are tested before
			// treasure, special, serial, long-challenge and raw-index checks.
			if(LevelType.IsEventLevel(levelList.currentLevelIndex))  {
				if(activity.currentEventMapId == 23)  {
					view.titleText = localizationService.GetText("new_year_stage_title");
				} else if (activity.currentEventMapId == 81) {
					// Stage numbers repeat from 1 to EVENT_LEVEL_COUNT; e.g. an offset of 7 with a
					// count of 5 shows 7 % 5 + 1 = 3.
					int activityStageNum = levelList.currentLevelIndex - LevelType.EVENT_AREAR_START_LEVEL;
					view.titleText = localizationService.GetText("Serial_Level_title",activityStageNum % LevelType.EVENT_LEVEL_COUNT + 1);
				}else  {
					// With no free-start levels configured the raw 1-based offset is shown;
					// otherwise it is mapped through GetLevelViewIndex.
					if(LevelType.EVENT_FREE_START_LEVEL.Count <= 0) {
						view.titleText = localizationService.GetText("summer_event_stage_title", (levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL));
					} else {
						view.titleText = localizationService.GetText("summer_event_stage_title", LevelType.GetLevelViewIndex(levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL));
					}
				}
			} else if(LevelType.IsTreasureLevel(levelList.currentLevelIndex)) {
				view.titleText = localizationService.GetText("bonus_stage_title", (levelList.currentLevelIndex + 1 - LevelType.TREASURE_BASE_LEVEL));
			} else if(LevelType.IsEventSpecialLevel(levelList.currentLevelIndex)) {
				view.titleText = localizationService.GetText("special_level_title_key");
			
			} else if(LevelType.IsSerialLevel(levelList.currentLevelIndex))
			{
				// 1-based position of the current index in the serial list; an index not in the
				// list gives -1 + 1 = 0.
				int serialNumber = levelList.serialLevelLevels.IndexOf(levelList.currentLevelIndex) + 1;
				view.titleText = localizationService.GetText("Repeated_checkpoint_title", serialNumber);
			} else if (LevelType.IsLongChallengeLevel(levelList.currentLevelIndex))
			{
				int activity_id = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
				var challengeInfo = ModelInstance.Instance.longChallengeConfig.GetChallengeInfo(activity_id, levelList.currentChallengeID);

				// The challenge's minLevelID shows as 2; e.g. minLevelID 500 and current index 503
				// show 5.
				int levelindex = levelList.currentLevelIndex - challengeInfo.minLevelID + 2;
				view.titleText = localizationService.GetText("longchallenge_level_prestart_title", levelindex);
			}
			else if(levelList.currentLevelIndex >= 10000) {
				// Index 10040 shows 10040 + 1 - 9040 = 1001.
				view.titleText = localizationService.GetText("ui_defeat_title", (levelList.currentLevelIndex +  1 - 9040));
			}else {
				view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
			}
			
			view.buttonText = localizationService.GetText("button_play");
			view.energyButtonText = localizationService.GetText("button_play");
			// Copies the config energy onto the level before the energy text and amount below read
			// it.
			InitCustomLevel();
			view.energyAmountText = localizationService.GetText("ui_energy_prefix", GetRequiredEnergy());
			
			view.energyAmount = GetRequiredEnergy();
			var level = levelList.level;
			
			var stars = user.GetStars(levelList.currentLevelIndex);
			view.SetStars(stars);
			view.SetUseEnergy(settings.useEnergySystem);
			
			InitObjectiveList();
			// Once the level has stars (cleared before), the retry prepare list is used.
			custom_level = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
			if(user.GetStars(levelList.currentLevelIndex) > 0)
				prepareItem = custom_level.prepareItemRetry;
			else
				prepareItem = custom_level.prepareItem;
			best_char = user.avatarData.GetBestChar(custom_level.best_char);
			// RefeshBuffItems runs before RefeshRecommend; RefeshRecommend also redraws the
			// current fight avatar.
			RefeshBuffItems(custom_level);
			RefeshRecommend(custom_level);

			LevelType.TypeID levelType  = LevelType.GetLevelType(levelList.currentLevelIndex);
			// Mini levels, only when a mini is selected (id > 0), force that mini's character as
			// fight avatar and replace the title and talk text.
			if(levelType == LevelType.TypeID.Mini) {
				int currentMiniID = user.miniLevelData.currentMiniID;
				if(currentMiniID > 0) {
					IMiniChar miniChar = miniChars.getMiniCharByID(currentMiniID);
					ICharacterInfo character = characterInfoList.GetCharacterByMiniID(currentMiniID);
					var showthemeID = character.themeID;
					var showtheme =themeList.getThemeByID(showthemeID);
					
					user.avatarData.currentFightAvatarID = character.id;
					RefreshAvatar(character.id);
					
					// One more than the recorded scores; e.g. two scores give a title number of 3.
					int levelScoreNum = user.miniLevelData.GetLevelScoresByID(miniChar.id).Count;
					
					view.titleText = localizationService.GetText("minivictory_title", (levelScoreNum + 1).ToString());

					// Writes the localized name back onto the theme object so the talk text below
					// can use it.
					showtheme.themeName = localizationService.GetText(showtheme.themeName_key); 
			
					view.talkText = localizationService.GetText("minilevel_limit", showtheme.themeName, localizationService.GetText(miniChar.minichar_name));
					RefreshLevelProgress();
				}
			} else if(levelType == LevelType.TypeID.EventSpecial) {
				int bestCharId = custom_level.best_char;
				// A best_char that is zero or below, or an exact multiple of CHARACTER_NUM_LIMIT,
				// leaves the fight avatar unchanged.
				if(bestCharId > 0 && bestCharId % CharacterConstants.CHARACTER_NUM_LIMIT != 0) {
					ICharacterInfo character = characterInfoList.GetCharacterByID(bestCharId);
					var showthemeID = character.themeID;
					var showtheme =themeList.getThemeByID(showthemeID);
					
					user.avatarData.currentFightAvatarID = character.id;
					RefreshAvatar(character.id);					
				}
			}
			InitCustomLevel();
			view.RefreshView(levelList.currentLevelIndex);
			// Clears last round's victory state, boost count and prestart items;
			// initPassiveSkillData refills prestartItems when the level begins.
			uiState.victoryView.Reset();
			roundStats.extraBoostBought = 0;
			roundStats.prestartItems.Clear();
			// 1-based level number; the listed levels unlock an achievement on every showing.
			int displayLevel = levelList.currentLevelIndex + 1;
			switch(displayLevel)
			{
			case 1:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_1");
				break;
			case 2:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_2");
				break;			
			case 4:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_4");
				break;			
			case 13:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_13");
				break;			
			case 16:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_16");
				break;			
			case 24:
				achivementService.Unlock("ACHIEVEMENT_ID_LEVEL_24");
				break;
			}

			// The ad button needs ads on and exactly three prepare items. Without a server
			// connection it requests the date; RespGetServerDate reruns RefreshAdView when it
			// succeeds, while this call uses the serverDate already held.
			if (adConfigDic.IsAdOn() && 3 == prepareItem.Count)
			{
				if (!pitayaService.isServerConect)
				{
					pitayaService.getServerDate(RespGetServerDate);
				}
				RefreshAdView();
			}
			else
			{
				// Hides the ad button, passing the current time for both times.
				view.SetVedioAdActive(false, System.DateTime.Now, System.DateTime.Now);
			}

			// Only treasure levels get a different subtitle key.
			if (levelType == LevelType.TypeID.Normal)
			{
				view.subTitle =  localizationService.GetText("start_target");
			}
			else if (levelType == LevelType.TypeID.Treasure)
			{
				view.subTitle = localizationService.GetText("bonus_condition");
			}
			else
			{
				view.subTitle = localizationService.GetText("start_target");
			}

			//level difficulty stars.
			if (string.IsNullOrEmpty(custom_level.bossName))
			{
				view.SetDifficultyFlags((custom_level.levelDifficulty > 0));
			}
			else
			{
				view.SetBossFlags(true);
			}
			// Serial-victory button. After the batch's end date the activity flag is cleared and
			// the button hidden.
			if(activity.serialVectory)
			{
				if(!CheckSerialVicTime())
				{
					activity.serialVectory = false;
					view.HideSerialVic();
					return;
				}
				SerialVictoryRewardItemConfig itemConfig = serialVictoryRewardConfigList.GetItemConfig(user.serialVectoryCount);
				List<string> buffIcons = new List<string>();
				List<int> buffIDs = itemConfig.buffId;
				// Reward buff icons are listed only once the user has a streak above zero.
				if(user.serialVectoryCount > 0)
				{
					foreach(var id in buffIDs)
					{
						IBuff buff = buffDic.getBuffById(id);
						buffIcons.Add(buff.icon);
					}
				}
				// Every flag also requires GetSerialVectoryStatus. The second flag is true when
				// the box for the next count (count + 1) is a gold box of kind 2 or 1; the third
				// only for kind 2.
				view.InitSerialVicBoutton(activity.serialVectory && GetSerialVectoryStatus(levelList.level.levelNum),
				(serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(user.serialVectoryCount + 1),2) && GetSerialVectoryStatus(levelList.level.levelNum)) ||
				(serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(user.serialVectoryCount + 1),1) && GetSerialVectoryStatus(levelList.level.levelNum))
				, (serialVictoryBoxConfigList.IsGoldBox(serialVictoryRewardConfigList.GetBoxId(user.serialVectoryCount + 1),2) && GetSerialVectoryStatus(levelList.level.levelNum)),user.serialVectoryCount,buffIcons);
			}
			else
			{
				view.HideSerialVic();
			}
		}

		/// <summary>
		/// Active until pitaya.nowDate is strictly after the current batch's end_date; an equal
		/// time still counts as active.
		/// </summary>
		private bool CheckSerialVicTime()
		{
			bool isActivity = true;
			if(pitaya.nowDate>serialVictoryPiciConfigList.CurrentConfig(activity.serialVectoryControlId).end_date)
			{
				isActivity = false;
			}
			return isActivity;
		}
		
		/// <summary>
		/// Back is handled only when the screen stack is exactly one of these two strings, so it is
		/// ignored while any other screen sits on top.
		/// </summary>
		protected override void OnEsc() {
			if(uiFlow.screenStack.Equals("WorldMap|BottomAppHUD|AppHUD|PreStart|ScoreRank")
				|| uiFlow.screenStack.Equals("EventWorldMap|BottomAppHUD|AppHUD|PreStart|ScoreRank")) {
				base.OnEsc();
				view.OnEsc();
			}
		}

		/// <summary>
		/// Zeroes the cast amounts before SyncCoinCurrency so the shown balances fall back to the
		/// user's real ones. The game object is deactivated 0.5 s later, leaving time for the Hide
		/// animation.
		/// </summary>
		protected override void OnHide() {
			view.castCurrency = 0;
			view.castCoin = 0;
			waitForBonus = false;
			SyncCoinCurrency();
			_onGameLoaded = null;
			_managedView.TriggerAnimation("Hide");
			worldMapDragSignal.Dispatch();
			Loom.QueueOnMainThread(()=>{
				(_managedView.currentView as WireableView).gameObject.SetActive(false);
			},0.5f);
		}

				
		/// <summary>
		/// Shows the three-slot progress for the current mini's recorded scores.
		/// </summary>
		private void  RefreshLevelProgress()
		{
			List<int> miniLevelState = GetLevelScoreState(user.miniLevelData.GetLevelScoresByID(user.miniLevelData.currentMiniID));
			view.SetMiniLevelsProgress(miniLevelState);
		}

		/// <summary>
		/// Ignored while the serial-victory activity is off.
		/// </summary>
		private void OnSerialRePre()
		{
			if(!activity.serialVectory) return;
			audioService.Play(AudioId.NeutralButtonReal,true);
			managedViewEvent.Dispatch(_screenId + "!ShowSerialVicRePre");
		}

		/// <summary>
		/// Ignored while the serial-victory activity is off.
		/// </summary>
		private void OnSerialBoxPre()
		{
			
			if(!activity.serialVectory) return;
			audioService.Play(AudioId.NeutralButtonReal,true);
			managedViewEvent.Dispatch(_screenId + "!ShowSerialVicBoxPre");
		}

		/// <summary>
		/// Always three slots: 1 for a recorded score, 0 for the next one, -1 for later ones; e.g.
		/// one score gives [1, 0, -1], and three or more give [1, 1, 1].
		/// </summary>
		private List<int> GetLevelScoreState(List<int> miniLevelScore)
		{
			List<int> _miniLevelState = new List<int>();
			for(int i = 0; i < 3; i++) {
				int state = -1;
				if(i < miniLevelScore.Count) {
					state = 1;
				}else if(i == miniLevelScore.Count) {
					state = 0;
				}else {
					state = -1;
				}
				_miniLevelState.Add(state);
			}
			return _miniLevelState;
		}


		/// <summary>
		/// Makes the recommended best_char the fight avatar, sets the recommend talk text, then
		/// refreshes the avatar and the prepare items.
		/// </summary>
		public void OnSwitcAvatar()
		{
			if(custom_level == null) {
				return;
			}
			
			user.avatarData.currentFightAvatarID = best_char;
			
			view.talkText = string.Format(localizationService.GetText("start_talk_recom"),avatarName);
			RefreshAvatar (user.avatarData.currentFightAvatarID);
			RefeshBuffItems(custom_level);
		}

		/// <summary>
		/// Falls back to GetAvatarType when the avatar has no item list, and also stores that
		/// fallback as the fight avatar. It sums score_up, skill_up and speed_up over every buff of
		/// the owned equipped items; e.g. a buff with score_up 2 and another with speed_up 1 pass 3
		/// to the view.
		/// </summary>
		private void RefreshAvatar(int avatarID) {	
			ICharacterInfo character = characterInfoList.GetCharacterByID(avatarID);
			
			
			List<int> equippedItems  = user.avatarData.GetItemIDOfAvatar(avatarID);
			if(equippedItems == null) {//if show item not belong to char, switch 						
				int validAvatarID = user.avatarData.GetAvatarType(avatarID);
				user.avatarData.currentFightAvatarID = validAvatarID;
				character = characterInfoList.GetCharacterByID(validAvatarID);
				equippedItems = user.avatarData.GetItemIDOfAvatar(validAvatarID);
				avatarID = validAvatarID;
			}
			
			// Refetched so the list matches the final avatar id, fallback included.
			equippedItems  = user.avatarData.GetItemIDOfAvatar(avatarID);
			List<IAvatarItem> saveItems = avatarItemDic.GetAvatarGotItems(equippedItems);
	
			IBuff tmpBuff = null;
			int bufferCount = 0;
			int score_up = 0;
			int skill_up = 0;
			int speed_up = 0;
			for (int i = 0 ; i < saveItems.Count;i++) {
				List<int> buffers = saveItems[i].GetBuffList();
				for(int j = 0; j < buffers.Count; j++) {
					tmpBuff = buffDic.getBuffById(buffers[j]);
					score_up += tmpBuff.score_up;
					skill_up += tmpBuff.skill_up;
					speed_up += tmpBuff.speed_up;
				}
			}
			bufferCount = score_up + skill_up + speed_up;
			view.RefreshShowAvatarTexture(character, bufferCount);
			// Sends the stored fight avatar id, which may differ from avatarID when the caller
			// passed another avatar.
			updateAvatarProfileSignal.Dispatch(user.avatarData.currentFightAvatarID);
		}

		/// <summary>
		/// Compares the current fight avatar's team base id with the config's best_char to choose
		/// the recommend or unrecommend talk text.
		/// </summary>
		private void RefeshRecommend(ICustomLevel custom_level)
		{
			if(custom_level == null)
			{
				return;
			}
			// Tip sprite name is the config's best_char id followed by "_tip".
			view.avatarSprite = custom_level.best_char + "_tip";
			// Rounds the fight avatar id down to a multiple of CHARACTER_NUM_LIMIT; e.g. with a
			// limit of 100, avatar 203 gives 200.
			int isInGirlTeam = user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT * CharacterConstants.CHARACTER_NUM_LIMIT;
			ICharacterInfo character = characterInfoList.GetCharacterByID(custom_level.best_char);
			
			view.avatarID = custom_level.best_char;
			if(best_char <= 0)
				view.avatarID = 0;
			RefreshAvatar(user.avatarData.currentFightAvatarID);
			
			
			avatarName = "";
			if(character != null)
				avatarName = localizationService.GetText(character.avatar_name);
			if(isInGirlTeam == custom_level.best_char) {
				view.talkText = string.Format(localizationService.GetText("start_talk_recom"),avatarName);
			} else {
				view.talkText = string.Format(localizationService.GetText("start_talk_unrecom"),avatarName);
			}
			
			view.switchBtText = string.Format(localizationService.GetText("start_swithbutton"),avatarName);
			// With no recommendation, the talk text becomes a tutorial key built from the config
			// level + 1, and the avatar button is hidden.
			if(best_char <= 0) {
				view.talkText = localizationService.GetText("tutorial_start_" +(custom_level.level + 1));
				view.SetAvatatBtn(false);
			} else {
				view.SetAvatatBtn(true);
			}

			// At index 11 the avatar tutorial fires unless the team base id equals
			// CHARACTER_TYPE_ID_PIG.
			if(levelList.currentLevelIndex == 11 && isInGirlTeam != CharacterConstants.CHARACTER_TYPE_ID_PIG)
			{
				commonTutorialSignal.Dispatch("avatar_tutorial");
			}
		}

		/// <summary>
		/// The dice buff is free only while the free lucky-bonus activity runs and
		/// IsFirstLuckyBonus holds for the server day of year; other ids defer to FreeBuffActivity.
		/// </summary>
		private bool IsFreeBuff(int item_id)
		{
			if(item_id == DICE_BUFF_ID && activity.freeLuckyBonus) {
				return user.IsFirstLuckyBonus(pitaya.serverDate.DayOfYear);
			}
			return FreeBuffActivity.IsFreeBuff(item_id);
		}

		/// <summary>
		/// Fills the shared prepare item objects in place with the free flag, icon, owned count and
		/// description; items with id zero or below keep only the free flag.
		/// </summary>
		private void RefeshBuffItems(ICustomLevel custom_level)
		{
			List<Custem_Level_Item> custom_item = null;
			if(custom_level != null)
			{
				custom_item = prepareItem;
				for(int i = 0; i < custom_item.Count; i++) {
					Custem_Level_Item item = custom_item[i];
				item.isFree = IsFreeBuff(item.item_id);

					int item_ownedNum = user.bagpack.GetBuffNumByID(item.item_id);
					
					if(item.item_id > 0) {
						IBuff buff = buffDic.getBuffById(item.item_id);
						item.item_icon = buff.icon;
						item.num = item_ownedNum;
						item.item_desc = localizationService.GetText(buff.buff_desc);
					}

					// Item 10006 gets the add-score activity text with the rate while the level is
					// in an add-score range.
					if(item.item_id == 10006 && GetAddScoreStatus(levelList.currentLevelIndex))
					{
						IBuff buff = buffDic.getBuffById(item.item_id);
						item.item_desc = localizationService.GetText("add_score_activity_buff",activity.addScoreRate.ToString());
					}
					
				}
			}

			// One or two items trigger the buy tutorial; three items below index 30 trigger the
			// lucky-bonus tutorial.
			if(custom_item.Count < 3 && custom_item.Count > 0) {
				commonTutorialSignal.Dispatch("buy_item_tutorial");
			} else if(custom_item.Count == 3 && levelList.currentLevelIndex < 30){
				commonTutorialSignal.Dispatch("luckybonus_tutorial");
			}

			view.itemdesc = localizationService.GetText("UI_prepare_pickitem");
			view.SetSkillItem(custom_item, user.GetStars(levelList.currentLevelIndex) == 0,
				levelList.currentLevelIndex + 1, settings.preItemUnlock);
			// Resets both cast amounts, so after the sync the shown balances equal the user's.
			view.currency = user.currency;
			view.castCurrency = 0;
			view.coin = user.coin;
			view.castCoin = 0;
			SyncCoinCurrency();
		}

		/// <summary>
		/// True when the add-score activity is on and levelNum falls in any range, both ends
		/// inclusive.
		/// </summary>
		private bool GetAddScoreStatus(int levelNum)
		{
			bool isAddScore = false;
			if(activity.addScore) {
				foreach(KeyValuePair<int, int> pair in activity.addScoreLevelPairs) {
					if(levelNum >= pair.Key && levelNum <= pair.Value) {
						isAddScore = true;
						break;
					}
				}
			}
			return isAddScore;
		}
		
		/// <summary>
		/// Zero on free-energy levels. Otherwise the level's energy, capped by replayRequiredEnergy
		/// when the index is below the user's max; e.g. energy 5 and replay cost 3 give 3 on a
		/// replay and 5 on a first play.
		/// </summary>
		private int GetRequiredEnergy() {
			int requiredEnergy = GetFreeEneryStatus(levelList.level.levelNum) ? 0 : levelList.level.energy;
			if(requiredEnergy > 0 && levelList.currentLevelIndex < user.maxLevelIndex) {
				
				requiredEnergy = Mathf.Min(levelList.level.energy, settings.replayRequiredEnergy);
			}
			return requiredEnergy;
		}


		/// <summary>
		/// Same range test as GetAddScoreStatus, on the free-energy pairs.
		/// </summary>
		private bool GetFreeEneryStatus(int levelNum)
		{
			bool isfreeEnergy = false;
			if(activity.freeEnergy) {
				
				foreach(KeyValuePair<int, int> pair in activity.freeEnergyLevelPairs) {
					if(levelNum >= pair.Key && levelNum <= pair.Value) {
						isfreeEnergy = true;
						break;
					}
				}
			}
			return isfreeEnergy;
		}

		
		private void OnGameLoaded() {
			if(_onGameLoaded != null) {
				_onGameLoaded();
			}
		}

		/// <summary>
		/// Listeners fill the list and result in place; the view gets whatever they have written by
		/// the time Dispatch returns.
		/// </summary>
		private void InitObjectiveList() {
			List<ObjectiveProgress> objectives = new List<ObjectiveProgress>();
			var result = new ReturnValue<string>();
			levelToObjectives.Dispatch(levelList.level, objectives, result);
			view.progress = objectives;
			view.objectivesDescriptionText = result.value;
		}
		
		/// <summary>
		/// Takes the energy path when the energy system is on or lives remain. Funnel data is index
		/// * 100 + 99; e.g. index 12 sends 1299 with "level 13 button pushed".
		/// </summary>
		private void StartGame() {
			UnityLogHandler.Log("BeginLevel");
			audioService.Play(AudioId.NeutralButton, true);
			if(settings.useEnergySystem || user.lives > 0)
				StartGameEnergySystem();
			else
				StartGameLifeSystem();

			int displayLevel = levelList.currentLevelIndex;
			if(displayLevel == 12 || displayLevel == 17)
			{
				int Data = displayLevel * 100 + 99;
				string Description = "level " + (displayLevel + 1) + " button pushed";
				trackFunnel.Dispatch(Data, Description);
			}
		}

		/// <summary>
		/// Uses the count that BeginLevel moved into uiState. Counts 1 to 5 add that count's reward
		/// buffs, 6 resets both counters, and 0 or any other value does nothing. It runs after
		/// initPassiveSkillData has cleared the skill data.
		/// </summary>
		private void InitSerialVicSkillData()
		{
			if(activity.serialVectory && GetSerialVectoryStatus(levelList.level.levelNum))
			{
				int vicCount = ModelInstance.Instance.uIState.serialVicCount;
				switch(vicCount)
				{
					case 0:
						break;
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
						List<int> buffIds = serialVictoryRewardConfigList.GetBuffId(ModelInstance.Instance.uIState.serialVicCount);
						passiveSkillData.serialVictorySkillID.AddRange(buffIds);
						break;
					case 6:
						user.serialVectoryCount = 0;
						ModelInstance.Instance.uIState.serialVicCount = 0;
						break;
				}
			}
		}

		/// <summary>
		/// True only while the activity is on, levelNum is in the batch's range, and the stars for
		/// levelNum - 1 are zero.
		/// </summary>
		private bool GetSerialVectoryStatus(int levelNum)
		{
			bool isSerialVictory = false;
			if(activity.serialVectory) {
				bool isInRange = serialVictoryPiciConfigList.IsInLevelRange(activity.serialVectoryControlId, levelNum);
				bool isNotFirstPass = user.GetStars(levelNum - 1) == 0;
				isSerialVictory = isInRange && isNotFirstPass;
			}
			return isSerialVictory;
		}

		/// <summary>
		/// Clears the skill data, then adds each selected buff except the dice as a passive skill
		/// and a tracked boost. Every selected buff, the dice included, is marked in prestartItems.
		/// </summary>
		private void initPassiveSkillData()
		{
			passiveSkillData.Clear ();
			List<int> trackingBoostID = new List<int>();
			List<int> seletedBuff = view.getSelectedBuff();
			
			for(int i = 0; i < seletedBuff.Count; i++) {
				if(seletedBuff[i] != DICE_BUFF_ID) {
					trackingBoostID.Add(seletedBuff[i]);
					passiveSkillData.passiveSkillID.Add(seletedBuff[i]);
				}
				// Analytics failures are caught so they cannot stop the skill setup.
				try
				{
					if(seletedBuff[i] == 10003)
					{
						Dictionary<string, string> af_data = new Dictionary<string, string>();
						af_data.Add("af_quantity", "800");
						AppsFlyerSDK.AppsFlyer.trackRichEvent ("af_use_10003_passive_skill", af_data);
					}
				}
				catch(System.Exception) {
					Debug.LogError("AppsFlyer:trackRichEvent Error");
				}
				roundStats.prestartItems[seletedBuff[i].ToString()] = 1;
			}
			// A rolled bonus becomes both a passive skill and the bonusItem.
			if(luckBonus != null) {
				passiveSkillData.passiveSkillID.Add(luckBonus.item_id);
			}

			passiveSkillData.bonusItem = luckBonus;
			AddBoostTracking(trackingBoostID);
		}

		/// <summary>
		/// Each tracked id that matches a prepare item yields a "buy" boost event, priced in
		/// diamonds for costtype 1 and in coins otherwise, plus a log entry.
		/// </summary>
		private void AddBoostTracking(List<int> trackingBoostID)
		{
			for(int i = 0; i < trackingBoostID.Count; i++) {
				var buffId = trackingBoostID[i];
				for(int j = 0; j < prepareItem.Count; j++) {
					Custem_Level_Item itemCfg = prepareItem[j];
					if(buffId == itemCfg.item_id) {
						var buffData = buffDic.getBuffById(buffId);
						TrackBoosts.TrackBoostData data = new TrackBoosts.TrackBoostData{
							action_made = "buy",
							boost_name = buffData == null ? "" : buffData.tracking_name,
							price = itemCfg.item_cost,
							currency_type = (itemCfg.costtype == 1) ? "diamonds" : "coins"
						};
						trackBoostSignal.Dispatch(data);
						
						Dictionary<string, string> tracking = new Dictionary<string, string>();
						tracking["type"] = buffData.tracking_name;
						tracking["amount"] = (1).ToString();
						pitaya.pushLog(tracking);
					}
				}
			}

			// luckBonus is set only after a roll, which starts only with three or more prepare
			// items, so prepareItem[2] exists here. A selected dice counts as a diamond "buy";
			// otherwise a free "use" at price 0.
			if(luckBonus != null) {
				bool isBuyDice = view.getSelectedBuff().Contains(DICE_BUFF_ID);
				Custem_Level_Item diceCost = prepareItem[2];
				TrackBoosts.TrackBoostData data = new TrackBoosts.TrackBoostData{
					action_made = isBuyDice ? "buy" : "use",
					boost_name = luckBonus.tracking_name,
					price = isBuyDice ? diceCost.item_cost : 0,
					currency_type = isBuyDice ? "diamonds" : "free"
				};
				trackBoostSignal.Dispatch(data);
			}
		}

		/// <summary>
		/// Returns null for ids zero or below; otherwise a single item built from the buff's id,
		/// texts and icon.
		/// </summary>
		private Custem_Level_Item GetDiceItem(int item_id)
		{
			if(item_id <= 0) {
				return null;
			}
			Custem_Level_Item lucky_bonus = new Custem_Level_Item();
			IBuff buff = buffDic.getBuffById(item_id);
			lucky_bonus.item_id = buff.id;
			lucky_bonus.item_desc = ModelInstance.Instance.localizationService.GetText(buff.buff_desc);;
			lucky_bonus.num = 1;
			lucky_bonus.item_name = ModelInstance.Instance.localizationService.GetText(buff.buff_name);
			lucky_bonus.item_icon = buff.icon;
			return lucky_bonus;
		}
		
		/// <summary>
		/// With enough energy or an infinite heart it saves the ad time, stores the last played
		/// level and sends mission 14. Fewer than three items start at once with no bonus;
		/// otherwise a roll is requested. Without energy it opens the energy purchase with no
		/// completion handler.
		/// </summary>
		private void StartGameEnergySystem()
		{
			int required_energy = GetRequiredEnergy();
			if(user.energy >= required_energy || user.HasInfiniteHeart()) {
				SaveAdDateTime();
				PlayerPrefs.SetInt(PuzzleView.LASTPLAYLEVEL, levelList.currentLevelIndex);
				PlayerPrefs.Save();
				missionDone.Dispatch(new MissionVO(14, 0, 1, false));
				if(prepareItem.Count < 3) {
					luckBonus = null;
					passiveSkillData.isGoldBonus = false;
					BeginLevel();
				} else {
					StartLuckBonus();
				}
			} else {
				buyEnergyEnvironment.completeHandler = null;
				managedViewEvent.Dispatch("!GetEnergy");
			}
		}

		private void StartLuckBonus() {
			waitForBonus = true;
			var selectBuff = view.getSelectedBuff();
			// Gold bonus means the dice is among the selected buffs.
			bool isGoldBonus = view.getSelectedBuff().Contains(DICE_BUFF_ID);
			getLuckyBonus.Dispatch(isGoldBonus, selectBuff);
			passiveSkillData.isGoldBonus = isGoldBonus;
			Custem_Level_Item diceCost = prepareItem[2];
			// First lucky bonus requires a dice cost of 0 and either no unlock table or an unlock
			// level at index 2 equal to this 1-based level.
			passiveSkillData.firstLuckyBonus = (diceCost.item_cost == 0) && (settings.preItemUnlock == null || settings.preItemUnlock[2] == levelList.currentLevelIndex + 1);
			// Uses up the day's free bonus only for a gold roll that is not the first bonus and
			// not paid for by an ad.
			if(activity.freeLuckyBonus && passiveSkillData.isGoldBonus && !passiveSkillData.firstLuckyBonus && !view.isAdOpen) {
				user.SetFirstLuckyBonus(pitaya.serverDate.DayOfYear);
			}
		}

		/// <summary>
		/// Rechecks energy because it also runs later from the roll result. The view calls, signals
		/// and delayed loading below run even when that check fails.
		/// </summary>
		private void BeginLevel() {
			int requireEnergy = GetRequiredEnergy();
			if ((user.energy >= requireEnergy) || user.HasInfiniteHeart())
			{
				// At full energy, nextEnergyAt is pushed to at least now plus the recharge time;
				// e.g. now 1000 and rate 600 give at least 1600.
				if (user.energy == energy.maxEnergy)
				{
					int curServerTime = Alsanor.ThreadSafe.Time.EpochTime();
					int rateTime = activity.energyRecharge ? settings.energyRechargeTimeSecondsAct : settings.energyRechargeTimeSeconds;
					int PauseTime = curServerTime + rateTime;
					if (user.nextEnergyAt < PauseTime)
					{
						user.nextEnergyAt = PauseTime;
					}
				}

				if (!user.HasInfiniteHeart())
				{
					user.energy -= requireEnergy;
				}

				if(LevelType.IsSerialLevel(levelList.currentLevelIndex))
				{
					var uiState = ModelInstance.Instance.uIState;
					uiState.serialLevel.SetSerialLevelData(levelList.currentLevelIndex,false);
					uiState.serialLevel.SaveToUser();
				}

				// Moves the streak into uiState and zeroes the user's copy, so
				// InitSerialVicSkillData reads it later.
				if(GetSerialVectoryStatus(levelList.level.levelNum))
				{
					ModelInstance.Instance.uIState.serialVicCount = user.serialVectoryCount;
					user.serialVectoryCount = 0;
				}

                user.myPageData.AddPuzzleNum();
                saveUser.Dispatch(true);
				updateAppUI.Dispatch();

				//Add analytics tracking for level start.
				try
				{
					
					PitayaData.Mission((ModelInstance.Instance.levelListService.level.levelNum).ToString(), "begin", "");
				}
				catch
				{
					Debug.Log("Pitaya.Mission error");
				}
			}
			view.BeginLevel();
			playUIAnimationSignal.Dispatch(UIAnimationID.APP_FLY_HEART);
			missionDone.Dispatch(new MissionVO(12, 0, 1, false));

			NGUITools.IsLoading = true;

			// After 2.3 s on the main thread: build skills, add serial buffs, charge the cast
			// amounts, then start loading.
			Loom.QueueOnMainThread(()=>{
				initPassiveSkillData();
				InitSerialVicSkillData();
				if(view.castCoin != 0 || view.castCurrency != 0)
				{
					// Consumes the cast amounts and syncs the result with a trade source naming
					// the level and buffs; the pay mission gets the negated cast currency.
					pitaya.syncEcnomicLaw(user.ConsumeCoinAndCurrency(view.castCoin, view.castCurrency), GetTradeSource());
					payCheckMissionDone.Dispatch(new MissionVO(3, 0,-view.castCurrency, false));
					int complete = view.castCurrency;
				}
				managedViewEvent.Dispatch("!LoadingGame");
			}, 2.3f);
		}

		/// <summary>
		/// Index 7 with buffs 10001 and 10006 gives "PreLv7:10001,10006"; with no buffs, "PreLv7:".
		/// </summary>
		private string GetTradeSource() {
			List<int> data = view.getSelectedBuff();
			StringBuilder tradeSource = new StringBuilder("PreLv");
			tradeSource.Append(levelList.currentLevelIndex);
			tradeSource.Append(":");
			for(int i = 0; i < data.Count; i++) {
				if(i > 0) tradeSource.Append(",");
				tradeSource.Append(data[i].ToString());
			}
			return tradeSource.ToString();
		}

		/// <summary>
		/// From StartGame this runs only with lives at 0, so it opens the add-lives flow, which
		/// retries through StartGameEnergySystem when it completes.
		/// </summary>
		private void StartGameLifeSystem() {
			if(user.lives > 0) {
				managedViewEvent.Dispatch(UI_EVENT_START_GAME);
			} else {
				buyLivesEnvironment.completeHandler = delegate { 
					StartGameEnergySystem();
				};
				managedViewEvent.Dispatch("!AddLives");
			}
		}

		/// <summary>
		/// Resets the level button, then sends the close event that matches the level type.
		/// </summary>
		private void Cancel() {
			audioService.Play(AudioId.NeutralButton, true);	
			commonSignal.Dispatch("ResetLevelBt", true);
			LevelType.TypeID levelType  = LevelType.GetLevelType(levelList.currentLevelIndex);
			if(levelType == LevelType.TypeID.Mini) {
				managedViewEvent.Dispatch(_screenId + "!MiniCancel");
			}else if(levelType == LevelType.TypeID.EventSpecial) {
				managedViewEvent.Dispatch(_screenId + "!SpecialCancel");
			}  else if(levelType  == LevelType.TypeID.Serial) {
				managedViewEvent.Dispatch(_screenId + "!SerialLevelCancel");
			}
			else {
				managedViewEvent.Dispatch(_screenId + "!Close");
			}
		}

		private void OpenAvatar() {
			// The level index is handed to the avatar screen only for event levels while the
			// activity binds levels to avatars.
			if(LevelType.IsEventLevel(levelList.currentLevelIndex) && activity.levelBindToAvatar) {// hotfix for event level
				uiState.avatarState.currentLevelIndex = levelList.currentLevelIndex;
			}
			uiState.avatarState.recommandAvatarID = best_char;
			uiState.avatarState.isCancel = false;
			managedViewEvent.Dispatch(_screenId + "!ShowAvatar");
		}

		/// <summary>
		/// Ignores results that no StartLuckBonus is waiting for.
		/// </summary>
		private void OnStartDiceResult(Custem_Level_Item result) {
			if(waitForBonus) {
				waitForBonus = false;
				luckBonus = result;
				BeginLevel();
			}
		}

		/// <summary>
		/// Stores the item id as a shared argument for the dice screen.
		/// </summary>
		private void OnDice(int item_id) {
			commonArgs.AddArg("LastDiceItem", item_id);
			managedViewEvent.Dispatch(_screenId + "!ShowDice");
		}

		/// <summary>
		/// Shows the not-enough-diamonds confirm; confirming opens the add-currency flow with an
		/// empty completion handler.
		/// </summary>
		private void OnBuyCurrency()
		{
			TrackPayment.currentReason = "lucky_bonus";
			commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
			commonConfirmContext.icon      = "hud_d_icon";
			commonConfirmContext.num       = 0;
			commonConfirmContext.state     = 2;
			commonConfirmContext.callback  = delegate {
				buyCurrencyEnvironment.completeHandler = delegate(bool isSuccess) {};
				managedViewEvent.Dispatch("!AddCurrency");
			};
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		/// <summary>
		/// Same confirm for coins, opening the add-coin flow with no completion handler.
		/// </summary>
		private void OnBuyCoin()
		{
			TrackPayment.currentReason = "out_of_coins";
			commonConfirmContext.descLabel = localizationService.GetText("code_noenough_coin");
			commonConfirmContext.icon      = "hud_c_icon";
			commonConfirmContext.num       = 0;
			commonConfirmContext.state     = 2;
			commonConfirmContext.callback  = delegate {
				buyCoinEnvironment.completeHandler = null;
				managedViewEvent.Dispatch("!AddCoin");
			};
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		private void OnUpdateUI()
		{
			SyncCoinCurrency();
		}

		/// <summary>
		/// Shown balance = user balance + cast amount; e.g. 50 currency with 0 cast shows 50.
		/// </summary>
		private void SyncCoinCurrency()
		{
			user.showCurrency = user.currency + view.castCurrency;
			user.showCoin = user.coin + view.castCoin;
			view.currency = user.showCurrency;
			view.coin = user.showCoin;
		}

		/// <summary>
		/// Overrides the level's energy only when a custom item exists for this index.
		/// </summary>
		private void InitCustomLevel() {
			var item = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
			var level = levelList.level;
			
			if(item != null)
				level.energy = item.energy;
		}

		private void OnUpdateFightAvatar(int fightAvatarID) {
			RefreshAvatar(fightAvatarID);
		}
		#region reward test
		[Inject]
		public IRewardDic rewardDic { get; set; }

		[Inject]
		public IRewardHelper rewardhelper { get; set; }
		#endregion

	/// <summary>
	/// Only a status of 200 is applied. Content seconds × 1000 become milliseconds, shifted 9
	/// hours, and realtime at sync is stored so later ad timing can add elapsed seconds. Any other
	/// status is ignored, and parse errors are logged as warnings.
	/// </summary>
	private void RespGetServerDate(string json)
		{
			try
			{
				var serverTime = JSON.Deserialize(json);
				if(serverTime.GetInt("status", 0) == 200) {
					long timestamp = serverTime.GetLong("content", 0);
					pitayaService.serverDate = pitayaService.DateTimeFromUnixTimestampMillis(timestamp * 1000).AddHours(9);
					pitayaService.gameTimeOfLastSynServer = Time.realtimeSinceStartup;
					pitayaService.isServerConect = true;
					RefreshAdView();
				}
			}
			catch (Exception e)
			{
				Log.Warning("Failed to parse getServerTime : " + json, e.Message);
			}
		}

		private void OnShowVedioAd()
		{
			var cfg = adConfigDic.GetAdConfig(4);
			commonConfirmContext.descLabel = localizationService.GetText("ad_luckybonus_desc");
			commonConfirmContext.icon = "item_bef_" + 29;
			commonConfirmContext.num = 1;
			commonConfirmContext.btnLabel = localizationService.GetText("popupnotice_confirm");
			commonConfirmContext.state = 1;
			commonConfirmContext.showCloseBtn = true;

			// Returns with no change when no ad is ready. Otherwise it mutes audio, plays the ad
			// 0.2 s later and logs the watch.
			commonConfirmContext.callback = delegate {

				if(AdService.Instance != null && AdService.Instance.IsAdReady()){
					audioService.SetUserPreferences(false, false);
					Loom.QueueOnMainThread(()=>{AdService.Instance.PlayAd("PreStart");}, 0.2f);
					try
					{
						var af_data = new Dictionary<string, string>();
						AppsFlyerSDK.AppsFlyer.trackRichEvent("af_get_luck_bonus_by_watch_video_ad", af_data);
					}
					catch(System.Exception) {
						Debug.LogError("AppsFlyer:trackRichEvent Error");
					}

					Dictionary<string, string> tracking = new Dictionary<string, string>();
					tracking["type"] = "watch_video_luckybonus";
					tracking["amount"] = (1).ToString();
					pitaya.pushLog(tracking);	
				}
				else
				{
					return;
				}
				view.ConfirmShowVedioAd();
				view.isAdOpen = true;
				OnUpdateUI();
				tmplastVedioAdDateTime_4 = pitayaService.serverDate.AddSeconds(Time.realtimeSinceStartup - pitayaService.gameTimeOfLastSynServer);
				var nextVedioAdDateTime = tmplastVedioAdDateTime_4.AddSeconds(cfg.interval);
				// Hides the button when this watch reaches the daily limit; e.g. a limit of 3 with
				// 2 earlier watches gives 2 + 1 >= 3. The count itself is saved only by
				// SaveAdDateTime.
				if(user.lastVedioAdTimes_4 + 1 >= cfg.times)
				{
					view.SetVedioAdActive(false, tmplastVedioAdDateTime_4, tmplastVedioAdDateTime_4);
				}
				else
				{
					view.SetVedioAdActive(true, tmplastVedioAdDateTime_4, nextVedioAdDateTime);
				}
			};

			commonConfirmContext.state = 1;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		/// <summary>
		/// Records the ad time and count only when an ad was confirmed and the dice is selected;
		/// audio preferences are restored in every case.
		/// </summary>
		private void SaveAdDateTime()
		{
			if (view.isAdOpen && view.getSelectedBuff().Contains(DICE_BUFF_ID))
			{
				user.lastVedioAdDateTime_4 = tmplastVedioAdDateTime_4.ToString();
				user.lastVedioAdTimes_4 = user.lastVedioAdTimes_4 + 1;
                saveUser.Dispatch(false);
			}
			OnVedioAdFinish();
		}

		private void OnVedioAdFinish()
		{
			audioService.SetUserPreferences(user.hasMusic, user.hasSound);
		}

		/// <summary>
		/// Current time is serverDate plus the seconds since the last sync. With no stored watch
		/// the button is active.
		/// </summary>
		private void RefreshAdView()
		{
			var curServerTime = pitayaService.serverDate;
			var curTime = curServerTime.AddSeconds(Time.realtimeSinceStartup - pitayaService.gameTimeOfLastSynServer);
			var cfg = adConfigDic.GetAdConfig(4);
			if (string.IsNullOrEmpty(user.lastVedioAdDateTime_4))
			{
				view.SetVedioAdActive(true, curTime, curTime);
				return;
			}
			// An unparsable stored time becomes two days before, so it counts as a different day.
			var lastTime = pitayaService.serverDate.AddDays(-2);
			try
			{
				lastTime = DateTime.Parse(user.lastVedioAdDateTime_4);
			}
			catch(Exception)
			{
				lastTime = curServerTime.AddDays(-2);
			}	
			// Same calendar day: at the limit the button hides; otherwise it shows with a
			// countdown to the last watch plus the interval.
			if (curTime.ToString("yyyyMMdd") == lastTime.ToString("yyyyMMdd"))
			{
				if (user.lastVedioAdTimes_4 >= cfg.times)
				{
					view.SetVedioAdActive(false, curTime, curTime);
				}
				else
				{
					var nextTime = lastTime.AddSeconds(cfg.interval);
					if (curTime >= nextTime)
					{
						view.SetVedioAdActive(true, curTime, curTime);
					}
					else
					{
						view.SetVedioAdActive(true, curTime, nextTime);
					}
				}
			}
			else
			{
				// A stored time in the future keeps the button hidden; otherwise a new day resets
				// the count and saves 0.2 s later.
				if (curTime < lastTime)
				{
					view.SetVedioAdActive(false, curTime, curTime);
				}
				else
				{
					user.lastVedioAdTimes_4 = 0;
					Loom.QueueOnMainThread(() => {
						saveUser.Dispatch(true);
					}, 0.2f);
					
					view.SetVedioAdActive(true, curTime, curTime);
				}
			}
		}
	}
}
