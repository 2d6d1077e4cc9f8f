/*
 * Runs the screen shown before a level starts. RefreshView fills it from the current level and its
 * custom-level entry: title, energy cost, stars, objectives, prepare items and recommended avatar.
 * For Mini-type levels it also shows the current mini character's title and progress. Pressing
 * start goes through StartGame. The energy path either calls BeginLevel at once or, when the level
 * offers three prepare items, requests a lucky bonus and waits for LuckyBonusResultSignal before
 * BeginLevel. BeginLevel takes energy, then after a 2.3 second main-thread delay fills passive
 * skill data, charges coin and currency, and dispatches loading. Most handlers read custom_level,
 * prepareItem, best_char and avatarName, which RefreshView fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;




namespace TorreDor
{
	public class MiniPreStartMediator : ManagedMediator<IMiniPreStartView>
	{
		/// <summary>
		/// Dispatched by StartGameLifeSystem when the user still has lives.
		/// </summary>
		const string UI_EVENT_START_GAME = "!Start";
		/// <summary>
		/// A selected buff with this ID marks a paid lucky bonus. It is kept out of passive skills
		/// and boost purchase tracking, and IsFreeBuff gives it the daily free-bonus check.
		/// </summary>
		const int DICE_BUFF_ID = 10999;

		[Inject] public IUser user {get;set;}
        
		[Inject] public ILevelList levelList {get;set;}

        [Inject] public GameLoadedSignal gameLoaded { get; set; }

        [Inject] public LevelToObjectivesSignal levelToObjectives { get; set; }

        [Inject] public IBuyEnergyEnvironment buyEnergyEnvironment { get; set; }
        [Inject] public IBuyLivesEnvironment buyLivesEnvironment { get; set; }
        [Inject] public IBuyCoinEnvironment buyCoinEnvironment { get; set; }

		[Inject] public IImageCachingService imageCachingService { get; set; }
		[Inject] public IRoundStats roundStats { get; set; }
        [Inject] public ISettings settings { get; set; }
		[Inject] public IGame game { get; set; }
		[Inject] public IEnergy energy {get;set;}
        [Inject] public SaveUserSignal saveUser { get; set; }
		[Inject] public IThemeLevelList themeList {get;set;}
        [Inject] public ISkillDic skillDic { get; set; }
        [Inject] public IAvatarItemDic itemDic { get; set; }

		[Inject] public ICustomLevelDic customLevelDic { get; set; }

		[Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }

        [Inject] public IBuffDic buffDic { get; set; }
        [Inject] public LuckyBonusResultSignal diceResult { get; set; }
		[Inject] public ICommonConfirm commonConfirmContext { get; set; }
		[Inject] public UpdateAppUISignal updateAppUI { get; set; }
		[Inject] public CommonSignal commonSignal{ get; set; }
		[Inject] public ILocalizationService localizationService { get; set; }
        [Inject] public ICharacterInfoList characterInfoList { get; set; }

		[Inject] public ICommonArgs commonArgs { get; set; }
		[Inject] public Pitaya.Services.IPitayaService pitaya { get; set; }
		[Inject] public IAvatarAnimationList avatarAnimations { get; set; }
		[Inject] public IAvatarItemDic avatarItemDic { get; set; }

		[Inject] public IMiniCharDic miniChars { get; set; }

		[Inject] public GetLuckyBonusSignal getLuckyBonus { get; set; }
		[Inject] public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }
		[Inject] public CommonTutorialSignal commonTutorialSignal { get; set; }
		[Inject] public PlayUIAnimationSignal playUIAnimationSignal { get; set; }

		[Inject] public UpdateAvatarProfileSignal updateAvatarProfileSignal { get; set; }
		[Inject] public IDiceBuffDic diceBuffDic { get; set; }
		[Inject] public TrackBoostSignalCrossContex trackBoostSignal { get; set; }
		[Inject] public TrackFunnelSignal trackFunnel { get; set; }
		[Inject] public IUIState uiState { get; set; }
		[Inject] public UpdateFightAvatarSignal updateFightAvatarSignal { get; set; }
		[Inject] public IActivityConfig activity {get;set;}
		[Inject] public MissionDoneSignal missionDone {get;set;}
		[Inject] public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

		/// <summary>
		/// Invoked by OnGameLoaded only when not null; RefreshView clears it on every show.
		/// </summary>
		System.Action _onGameLoaded;

		/// <summary>
		/// True from StartLuckBonus until the next lucky bonus result arrives, so OnStartDiceResult
		/// ignores results that no start request is waiting for.
		/// </summary>
		bool waitForBonus = false;

		/// <summary>
		/// Rolled lucky bonus item; null when the level has fewer than three prepare items.
		/// initPassiveSkillData and AddBoostTracking read it.
		/// </summary>
		Custem_Level_Item luckBonus;
		ICustomLevel custom_level;
		List<Custem_Level_Item> prepareItem;
		string avatarName;
		/// <summary>
		/// Avatar ID that GetBestChar returns for the level's recommended character; used by the
		/// switch button and the avatar screen.
		/// </summary>
		int best_char;

		/// <summary>
		/// Subscribes the view callbacks and four signals; TearDown removes exactly the same set so
		/// no handler outlives the view.
		/// </summary>
		protected override void WireUp()
		{
			view.onStart += StartGame;
			view.onCancel += Cancel;
			view.onAvatar += OpenAvatar;
			view.onDice += OnDice;
	  	    view.onBuyCurrency += OnBuyCurrency;
			view.onBuyCoin += OnBuyCoin;
			view.onUpdateUI += OnUpdateUI;

			view.onSwitchAvatar += OnSwitcAvatar;

            diceResult.AddListener(OnStartDiceResult);

            gameLoaded.AddListener(OnGameLoaded);

			updateAppUI.AddListener(SyncCoinCurrency);

			updateFightAvatarSignal.AddListener(OnUpdateFightAvatar);
		}

		protected override void TearDown()
		{
			view.onStart -= StartGame;
			view.onCancel -= Cancel;
			view.onAvatar -= OpenAvatar;
			view.onDice -= OnDice;
	  	    view.onBuyCurrency -= OnBuyCurrency;
			view.onBuyCoin -= OnBuyCoin;
			view.onUpdateUI -= OnUpdateUI;

			view.onSwitchAvatar -= OnSwitcAvatar;

			gameLoaded.RemoveListener(OnGameLoaded);

			diceResult.RemoveListener(OnStartDiceResult);

			updateAppUI.RemoveListener(SyncCoinCurrency);

			updateFightAvatarSignal.RemoveListener(OnUpdateFightAvatar);
		}
		protected override void OnEsc() {
			// Esc only acts when the stack string matches exactly, so any extra screen above this
			// one blocks it.
			if (uiFlow.screenStack.Equals("WorldMap|BottomAppHUD|AppHUD|MiniStart")) {
				base.OnEsc();
				view.OnEsc();
			}
		}
    	public override void RefreshView()
		{
			// While a loading handler exists, the view is only hidden and nothing is refreshed;
			// the data is filled on a later RefreshView.
			if (LoadingHandler.CurrentInstance!=null) {
				view.HideWhenLoading();
				return;
			}
			view.ShowAfterLoading();
			audioService.Play(AudioId.MenuAppearance);

			_onGameLoaded = null;
            waitForBonus = false;
			// Event levels count their title from the event area start, e.g. index 104 with a
			// start of 100 shows stage 5.
			if (LevelType.IsEventLevel (levelList.currentLevelIndex))
            	view.titleText = localizationService.GetText ("summer_event_stage_title", levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL);
			else
				view.titleText = localizationService.GetText ("ui_defeat_title", levelList.currentLevelIndex + 1);
			view.buttonText = localizationService.GetText ( "button_play" );
			view.energyButtonText = localizationService.GetText ( "button_play" );
			// Must run before GetRequiredEnergy, because it overwrites the level's energy with the
			// custom level's value.
			InitCustomLevel();
			view.energyAmountText = localizationService.GetText ("ui_energy_prefix", GetRequiredEnergy());
			view.energyAmount = GetRequiredEnergy();
			int level_stars = user.GetStars(levelList.currentLevelIndex);
			view.SetStars (level_stars);
			view.SetUseEnergy(settings.useEnergySystem);
			InitObjectiveList ();
			custom_level = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
			// prepareItem is later indexed by position, including slot 2 for the lucky bonus, so
			// its order matters.
			prepareItem = custom_level.prepareItem;

			//先设置默认的
			if(LevelType.GetLevelType(levelList.currentLevelIndex)== LevelType.TypeID.Mini){
				// With a current mini ID above zero, the fight avatar is forced to that mini's
				// character. The title number is the count of recorded scores plus one, e.g. two
				// scores give 3.
				int mini_id = user.miniLevelData.currentMiniID;
				if(mini_id>0){
					IMiniChar mini = miniChars.getMiniCharByID(mini_id);
					ICharacterInfo info = characterInfoList.GetCharacterByMiniID(mini_id);
					IThemeLevel theme = themeList.getThemeByID(info.themeID);
					user.avatarData.currentFightAvatarID = info.id;

					RefreshAvatar(info.id);
					int miniIndex;
					miniIndex = user.miniLevelData.GetLevelScoresByID(mini.id).Count + 1;
					view.titleText= localizationService.GetText ("minivictory_title", miniIndex.ToString());
					theme.themeName = localizationService.GetText(theme.themeName_key);
					view.talkText = localizationService.GetText ("minilevel_limit",theme.themeName,localizationService.GetText(mini.minichar_name));

					RefreshLevelProgress();
				}
			}


			// Runs before RefeshRecommend, which redraws the avatar from currentFightAvatarID,
			// possibly just changed by the Mini branch.
			RefeshBuffItems(custom_level);

			view.currency = user.currency;
			view.castCurrency = 0;
			view.coin = user.coin;
			view.castCoin = 0;

			//设置推荐人物
			RefeshRecommend(custom_level);

			// Called a second time after the avatar setup; it only rewrites the level's energy.
			best_char = user.avatarData.GetBestChar(custom_level.best_char);
			InitCustomLevel();

		    view.Refresh();
			//初始化结算界面临时数据
		    uiState.victoryView.Reset();
		    roundStats.extraBoostBought = 0;
		    this.roundStats.prestartItems.Clear();

			view.SetDifficultyLabelActive(custom_level.levelDifficulty>0);

			view.OnShow();
		}

		void RefreshLevelProgress(){
			List<int> scoreStates = GetLevelScoreState(user.miniLevelData.GetLevelScoresByID(user.miniLevelData.currentMiniID));
			view.SetMiniLevelsProgress(scoreStates);
		}

		/// <summary>
		/// Maps the number of recorded mini scores to three slot states: 1 done, 0 next, -1 not
		/// reached. One score gives [1,0,-1]; three or more give [1,1,1].
		/// </summary>
		List<int> GetLevelScoreState(List<int> miniLevelScore){
			List<int> scoreStates = new List<int>();
			for (int i = 0; i < 3; i++)
			{
				int state = -1;
				if(i< miniLevelScore.Count){
					state = 1;
				}else if(i == miniLevelScore.Count){
					state = 0;
				}else{
					state = -1;
				}
				scoreStates.Add(state);
			}
			return scoreStates;
		}
 
		/// <summary>
		/// Switches to the recommended avatar, using the avatarName stored by the last
		/// RefeshRecommend.
		/// </summary>
		public void OnSwitcAvatar(){
			if(custom_level == null)return;

			user.avatarData.currentFightAvatarID = best_char;
			view.talkText = string.Format(localizationService.GetText ("start_talk_recom"),avatarName);

			RefreshAvatar(user.avatarData.currentFightAvatarID);

		}

		/// <summary>
		/// Adds the avatar's mini ID only when it is positive.
		/// </summary>
		void AddMiniToItems(ICharacterInfo avatar,List<int> items) {
			int miniID = user.miniLevelData.GetMiniIDByAvatar(avatar);
			if(miniID>0){
				items.Add(miniID);
			}
		}
		//设置人物图片和道具图片
		void RefreshAvatar(int avatarID){

			ICharacterInfo info = characterInfoList.GetCharacterByID(avatarID);
			List<int> content = user.avatarData.GetItemIDOfAvatar(avatarID);
			if(content==null){
				int originAvatarID = user.avatarData.GetAvatarType(avatarID);
				user.avatarData.currentFightAvatarID = originAvatarID;
				info = characterInfoList.GetCharacterByID(originAvatarID);
				content = user.avatarData.GetItemIDOfAvatar(originAvatarID);
			}

			// Only queries again when the fallback also returned null.
			content = content ?? user.avatarData.GetItemIDOfAvatar(avatarID);
			List<IAvatarItem> itemList;
			itemList = avatarItemDic.GetAvatarGotItems(content);

			IBuff buff = null;

			int skill = 0;
			int score = 0;
			int fight = 0;
			int speed = 0;

			for(int i = 0;i<itemList.Count;i++){
				List<int> buffs = itemList[i].GetBuffList();
				for(int j = 0;j<buffs.Count;j++){
					buff = buffDic.getBuffById(buffs[j]);
			
					score +=buff.score_up;
					skill +=buff.skill_up;
					speed +=buff.speed_up;
				}
			}

			fight = score+skill+speed;

			view.RefreshShowAvatarTexture(info,fight);
			// Sends the current fight avatar, which may be the fallback rather than avatarID.
			updateAvatarProfileSignal.Dispatch(user.avatarData.currentFightAvatarID);
		}


		//刷新推荐人物
		void RefeshRecommend(ICustomLevel custom_level){
            //推荐人物
			if(custom_level==null)return;
			view.avatarSprite = custom_level.best_char+"_tip";

			// Integer division then multiplication rounds the ID down to its base character, e.g.
			// with a limit of 100, 1203 becomes 1200.
			int cur_original_id = user.avatarData.currentFightAvatarID/CharacterConstants.CHARACTER_NUM_LIMIT*CharacterConstants.CHARACTER_NUM_LIMIT;

            ICharacterInfo rcm_info = characterInfoList.GetCharacterByID(custom_level.best_char);
			view.avatarID = custom_level.best_char;
			// A recommended ID of zero or less means no recommendation. The avatar ID becomes 0,
			// the talk text uses a tutorial key from level+1, and the avatar button is hidden.
			if(custom_level.best_char<=0){
				view.avatarID = 0;
			}
			RefreshAvatar(user.avatarData.currentFightAvatarID);

			avatarName = "";
			if(rcm_info!=null)
				avatarName = localizationService.GetText (rcm_info.avatar_name);
			// Compares base IDs, so any variant of the recommended character counts as
			// recommended.
			if(cur_original_id== custom_level.best_char){
				view.talkText = string.Format(localizationService.GetText ("start_talk_recom"),avatarName);
			}else{
				view.talkText = string.Format(localizationService.GetText ("start_talk_unrecom"),avatarName);
			}

			view.switchBtText = string.Format(localizationService.GetText ("start_swithbutton"),avatarName);
			if(custom_level.best_char<=0){
				view.talkText = localizationService.GetText ("tutorial_start_"+(custom_level.level+1), new object[]{});
				view.SetAvatatBtn(false);
			}else{
			    view.SetAvatatBtn(true);
			}

			// At level index 11 the avatar tutorial fires unless the current base character is the
			// pig type.
			if(levelList.currentLevelIndex == 11 && cur_original_id != CharacterConstants.CHARACTER_TYPE_ID_PIG){
				commonTutorialSignal.Dispatch("avatar_tutorial");
			}

		}

		//刷新已选道具图片
		void RefeshBuffItems(ICustomLevel custom_level){

			// Fills each prepare item with its free flag, owned count, icon and description; items
			// with ID zero or less only get the free flag. Then it triggers tutorials by item
			// count and syncs balances.
			List<Custem_Level_Item> buffItems = null;

			if(custom_level!=null){
				buffItems = prepareItem;

				for(int i = 0;i<buffItems.Count;i++){
					Custem_Level_Item item = buffItems[i];
					item.isFree = IsFreeBuff(item.item_id);
					int ownedCount = user.bagpack.GetBuffNumByID(item.item_id);
					if(item.item_id >0){
						IBuff buff = buffDic.getBuffById(item.item_id);
						item.item_icon = buff.icon;
						item.num = ownedCount;
						item.item_desc = localizationService.GetText(buff.buff_desc);
					}
					// When an add-score activity covers this level, item 10006 shows the activity
					// text with its rate instead.
					if(item.item_id == 10006 && GetAddScoreStatus(levelList.currentLevelIndex)){
						buffDic.getBuffById(item.item_id);
						item.item_desc = localizationService.GetText("add_score_activity_buff",activity.addScoreRate.ToString());
					}

				}
			}

			// One or two items trigger the buy-item tutorial. Exactly three items before level
			// index 30 trigger the lucky bonus tutorial.
			if(buffItems.Count < 3  && buffItems.Count > 0){
                commonTutorialSignal.Dispatch("buy_item_tutorial");
			}else if(buffItems.Count == 3 && levelList.currentLevelIndex < 30){
				commonTutorialSignal.Dispatch("luckybonus_tutorial");
			}

			view.itemdesc = localizationService.GetText("UI_prepare_pickitem");
			view.SetSkillItem (buffItems);

			view.currency = user.currency;
			view.castCurrency = 0;
			view.coin = user.coin;
			view.castCoin = 0;

			SyncCoinCurrency ();

		}

		/// <summary>
		/// Level ranges are inclusive at both ends, e.g. pair (10,20) covers 10 and 20.
		/// </summary>
		bool GetAddScoreStatus(int levelNum){
			bool isShowBuff = false;
        	if(activity.addScore){
				List<KeyValuePair<int,int>> addScoreLevelPairs= activity.addScoreLevelPairs;
				foreach(KeyValuePair<int,int> keyValue in addScoreLevelPairs){
					if(levelNum>=keyValue.Key&&levelNum<=keyValue.Value){
						isShowBuff = true;
						break;
					}
				}
			}
			return isShowBuff;
		}

        int GetRequiredEnergy()
        {
			// Free-energy activity levels cost 0. Otherwise a level below the user's max index is
			// a replay, and its cost is capped, e.g. energy 5 with replay cost 3 gives 3.
			int requiredEnergy = GetFreeEneryStatus(levelList.level.levelNum)? 0: levelList.level.energy;
            if (requiredEnergy > 0 && levelList.currentLevelIndex < user.maxLevelIndex)
            {
                requiredEnergy = Mathf.Min(levelList.level.energy, settings.replayRequiredEnergy);
            }
            return requiredEnergy;
        }
		
		/// <summary>
		/// Same inclusive range check as GetAddScoreStatus, against the activity's free-energy
		/// pairs and the level number.
		/// </summary>
		private bool GetFreeEneryStatus(int levelNum){
			bool isFree = false;
			if(activity.freeEnergy){
				List<KeyValuePair<int,int>> freeEnergyLevelPairs = activity.freeEnergyLevelPairs;
				foreach(KeyValuePair<int,int> keyValue in freeEnergyLevelPairs){
					if(levelNum>=keyValue.Key&&levelNum<=keyValue.Value){
						isFree = true;
						break;
					}
				}
			}
			return isFree;
		}

        void OnGameLoaded()
        {
            if (_onGameLoaded != null)
            {
                _onGameLoaded();
            }
        }

        void InitObjectiveList()
        {
            var result = new List<ObjectiveProgress>();
            var description = new ReturnValue<string>();

            // Result and description are read right after Dispatch, so listeners must fill them
            // during the dispatch.
            levelToObjectives.Dispatch(levelList.level, result, description);

            view.progress = result;
            view.objectivesDescriptionText = description.value;
        }
        

		void StartGame()
		{
			Debug.Log("MiniStartGame"+Time.time);
			UnityLogHandler.Log("BeginLevel");
			audioService.Play(AudioId.NeutralButton);
			saveUser.Dispatch(true);
			// The life path is taken only when the energy system is off and no lives remain.
			if(settings.useEnergySystem || user.lives > 0)
				StartGameEnergySystem();
			else
				StartGameLifeSystem();

			int currlevelIndex = levelList.currentLevelIndex;
			// Funnel steps for indices 12 and 17, e.g. 12 gives step 1299 and "level 13 button
			// pushed".
			if(currlevelIndex== 12 || currlevelIndex== 17){
				int stepcode = currlevelIndex*100+99;
				string mark = "level "+(currlevelIndex+1)+" button pushed";
				trackFunnel.Dispatch(stepcode,mark);
			}
		}

		/// <summary>
		/// Every selected buff is recorded in prestartItems, the dice buff included. Only non-dice
		/// buffs become passive skills and are tracked as purchases. The rolled bonus item is
		/// appended last.
		/// </summary>
		void initPassiveSkillData(){

			this.passiveSkillData.Clear ();

			List<int> trackingBoostID = new List<int>();
			List<int> buff_ids = view.getSelectedBuff();
			for(int i = 0;i<buff_ids.Count;i++){
				if(buff_ids[i]!=DICE_BUFF_ID){
					trackingBoostID.Add(buff_ids[i]);
					passiveSkillData.passiveSkillID.Add(buff_ids[i]);
				}
                this.roundStats.prestartItems[buff_ids[i].ToString()] = 1;
			}

			if(luckBonus!=null){
				this.passiveSkillData.passiveSkillID.Add (luckBonus.item_id);
			}

			passiveSkillData.bonusItem = luckBonus;
			AddBoostTracking(trackingBoostID);
		}

		/// <summary>
		/// A tracked ID sends a buy event and a server log for each prepare item with that ID;
		/// costtype 1 means diamonds, anything else coins.
		/// </summary>
		void AddBoostTracking(List<int> trackingBoostID){

			for(int i = 0;i< trackingBoostID.Count;i++){
				int boostID = trackingBoostID[i];
				for(int j = 0;j<prepareItem.Count;j++){
					Custem_Level_Item item = prepareItem[j];
					if(boostID == item.item_id){
						IBuff buff = buffDic.getBuffById(boostID);
						var trackParams = new TrackBoosts.TrackBoostData
						{
							action_made   = "buy",
							boost_name    = buff == null ? "" : buff.tracking_name,
							price         = item.item_cost,
							currency_type = item.costtype==1 ? "diamonds" : "coins"
						};							
						trackBoostSignal.Dispatch(trackParams); 
						Dictionary<string,string> logParams = new Dictionary<string, string>();
						logParams["type"] = buff == null ? "" : buff.tracking_name;
						logParams["amount"] = 1.ToString();
						pitaya.pushLog(logParams);
					}
				}
			} 

			// With the dice buff selected, the bonus counts as bought at slot 2's cost in
			// diamonds; otherwise it is a free use at price 0.
			if(luckBonus!=null){
				bool is_bonus_free = view.getSelectedBuff().Contains(DICE_BUFF_ID);
				Custem_Level_Item item_item = prepareItem[2];
				var trackParams = new TrackBoosts.TrackBoostData
				{
					action_made   = is_bonus_free ? "buy" : "use",
					boost_name    = luckBonus.tracking_name,
					price         = is_bonus_free? item_item.item_cost:0,
					currency_type = is_bonus_free ? "diamonds" : "free"
				};
				trackBoostSignal.Dispatch(trackParams); 
			}
		}

		/// <summary>
		/// Builds a one-count item from the buff's data; an ID of zero or less gives null.
		/// </summary>
		Custem_Level_Item GetDiceItem(int item_id){

			if(item_id<=0)return null;
			Custem_Level_Item diceItem = new Custem_Level_Item(); 

			IBuff buff = buffDic.getBuffById(item_id);
			diceItem.item_id = buff.id;
			diceItem.item_desc = ModelInstance.Instance.localizationService.GetText(buff.buff_desc);
			diceItem.num = 1;
			diceItem.item_name = ModelInstance.Instance.localizationService.GetText(buff.buff_name);
			diceItem.item_icon = buff.icon;
			return diceItem;
		}

		void StartGameEnergySystem()
		{
			var requiredEnergy = GetRequiredEnergy();

			// Infinite hearts skip the energy check. With fewer than three items the level begins
			// without a bonus; otherwise BeginLevel waits for the bonus roll.
			if(user.energy >= requiredEnergy || user.HasInfiniteHeart())
            {
				if (prepareItem.Count < 3) {
					luckBonus = null;
					passiveSkillData.isGoldBonus = false;
					BeginLevel ();
				}else{
					StartLuckBonus();
				} 
            }
            else
            {
                // No completion handler is set, so buying energy does not start the level by
                // itself.
                buyEnergyEnvironment.completeHandler = null;
                managedViewEvent.Dispatch( "!GetEnergy" );
            }
		}

        void StartLuckBonus() {
            // Set before Dispatch so that a result delivered during the dispatch is still
            // accepted.
            this.waitForBonus = true;
            List<int> buff_ids = view.getSelectedBuff();
			bool is_paid = view.getSelectedBuff().Contains(DICE_BUFF_ID);
            this.getLuckyBonus.Dispatch(is_paid,buff_ids);
			passiveSkillData.isGoldBonus = is_paid;
			var firstBonusItemId = prepareItem[2];
			// First bonus when slot 2 costs nothing and either there is no unlock table or its
			// third entry equals this level's number (index+1).
			passiveSkillData.firstLuckyBonus = firstBonusItemId.item_cost == 0 && (this.settings.preItemUnlock == null || this.settings.preItemUnlock[2] == levelList.currentLevelIndex+1);
			// A paid roll under the free-bonus activity, other than the first bonus, uses up
			// today's free roll.
			if (this.activity.freeLuckyBonus && this.passiveSkillData.isGoldBonus && !this.passiveSkillData.firstLuckyBonus)
			{
				// Mark event as used for the day.
				this.user.SetFirstLuckyBonus(this.pitaya.serverDate.DayOfYear);
			}
        }

		private bool IsFreeBuff(int item_id) {
			// Under the free-bonus activity the dice item's free status depends on the server day
			// of year.
			if (item_id == DICE_BUFF_ID && this.activity.freeLuckyBonus)
				return this.user.IsFirstLuckyBonus(this.pitaya.serverDate.DayOfYear);
			return FreeBuffActivity.IsFreeBuff(item_id);
		}

		void BeginLevel()
		{
			var requiredEnergy = GetRequiredEnergy();
			// Energy is checked again because this also runs after the bonus result arrives.
			if(user.energy >= requiredEnergy || user.HasInfiniteHeart())
			{
				// At full energy the regeneration timer starts now, but it is never moved earlier
				// than an existing time.
				if(user.energy == energy.maxEnergy)
				{
					var newNextEnergyAt = Alsanor.ThreadSafe.Time.EpochTime()+(this.activity.energyRecharge?settings.energyRechargeTimeSecondsAct:settings.energyRechargeTimeSeconds);

					if(user.nextEnergyAt < newNextEnergyAt)
						user.nextEnergyAt = newNextEnergyAt;
				}

				if(!user.HasInfiniteHeart())
					user.energy -= requiredEnergy;
				user.myPageData.AddPuzzleNum();
				saveUser.Dispatch(true);
				updateAppUI.Dispatch();
				
			}
			// The animation and the mission event are sent whether or not energy was taken.
			playUIAnimationSignal.Dispatch(UIAnimationID.APP_FLY_HEART);		
			
			missionDone.Dispatch(new MissionVO(12, 0, 1));

			NGUITools.IsLoading=true;
			// After 2.3 seconds: skill data is built, coin and currency spent on items are charged
			// with a trade source, then loading begins.
			Loom.QueueOnMainThread (() => {
					initPassiveSkillData ();
					if(view.castCoin!=0||view.castCurrency!=0){
						pitaya.syncEcnomicLaw(user.ConsumeCoinAndCurrency(view.castCoin, view.castCurrency),GetTradeSource());
						// The mission receives the negated currency cost.
						payCheckMissionDone.Dispatch(new MissionVO(3, 0, -view.castCurrency));
					}
					managedViewEvent.Dispatch( "!LoadingGame" );
		   	}, 2.3f);
		}

		/// <summary>
		/// Builds a label like "PreLv7:10001,10999" from the level index and the selected buffs;
		/// with no buffs it is "PreLv7:".
		/// </summary>
		private string GetTradeSource(){
			List<int> buff_ids = view.getSelectedBuff();
			System.Text.StringBuilder tradeResourceBuilder = new System.Text.StringBuilder("PreLv");
			tradeResourceBuilder.Append(levelList.currentLevelIndex);
			tradeResourceBuilder.Append(":");
			for (int i = 0; i < buff_ids.Count; i++) {
				if(i>0){
					tradeResourceBuilder.Append(",");
				}
				tradeResourceBuilder.Append(buff_ids[i]);
			}
			return tradeResourceBuilder.ToString();
		}

		void StartGameLifeSystem()
		{
			if(user.lives > 0)
			{
				managedViewEvent.Dispatch( UI_EVENT_START_GAME );
			}
			else
			{
				// After buying lives, the start continues through the energy path.
				buyLivesEnvironment.completeHandler = () => 
				{
					StartGameEnergySystem();
				};
				managedViewEvent.Dispatch("!AddLives");
			}
		}

		void Cancel()
		{
			audioService.Play(AudioId.NeutralButton);
			commonSignal.Dispatch("ResetLevelBt",true);

			// Mini levels close through their own cancel event.
			if(LevelType.GetLevelType(levelList.currentLevelIndex)==LevelType.TypeID.Mini){
				managedViewEvent.Dispatch(_screenId + "!MiniCancel");
			}else{
				managedViewEvent.Dispatch(_screenId + "!Close");
			}
		}

		void OpenAvatar()
		{
			// Hands the recommended avatar to the avatar screen's shared state.
			uiState.avatarState.recommandAvatarID = best_char;
			uiState.avatarState.isCancel = false;
			managedViewEvent.Dispatch(_screenId + "!ShowAvatar");
		}

		void OnStartDiceResult(Custem_Level_Item result){
			if (waitForBonus) {
				waitForBonus = false;
				luckBonus = result;
				BeginLevel ();
			}
		}
		void OnDice(int item_id){
			// Stores the item ID in the shared arguments under "LastDiceItem" before opening the
			// dice screen.
			commonArgs.AddArg("LastDiceItem",item_id);
			managedViewEvent.Dispatch(_screenId + "!ShowDice");
		}

		void OnBuyCurrency()
		{
			TrackPayment.currentReason = "lucky_bonus";
			// Fills the shared confirm dialog before showing it; confirming opens the currency
			// purchase with an empty completion handler.
			commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
			commonConfirmContext.icon = "hud_d_icon";
			commonConfirmContext.num = 0;
			commonConfirmContext.state = IAPListState.START_PURCHASE;
			commonConfirmContext.callback = () => {
				buyCurrencyEnvironment.completeHandler = (a) =>{};
				managedViewEvent.Dispatch("!AddCurrency");
			};
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		void OnBuyCoin()
		{
			TrackPayment.currentReason = "out_of_coins";
			// Same dialog setup for coins; confirming opens the coin purchase with no completion
			// handler.
			commonConfirmContext.descLabel = localizationService.GetText("code_noenough_coin");
			commonConfirmContext.icon = "hud_c_icon";
			commonConfirmContext.num = 0;
			commonConfirmContext.state = IAPListState.START_PURCHASE;
			commonConfirmContext.callback = () => {
				buyCoinEnvironment.completeHandler = null;
				managedViewEvent.Dispatch("!AddCoin");
			};
			managedViewEvent.Dispatch("!ShowCommonView");
		}
		void OnUpdateUI(){
			SyncCoinCurrency ();
		}

		/// <summary>
		/// Displayed balances are the stored balances plus the cast values. They are also written
		/// to the user's show fields so other UI shows the same numbers.
		/// </summary>
		void SyncCoinCurrency(){
			user.showCurrency = user.currency + view.castCurrency;
			user.showCoin = user.coin + view.castCoin;
			view.currency = user.showCurrency;
			view.coin = user.showCoin;
		}

		/// <summary>
		/// Overwrites the current level's energy with the custom level's energy when an entry
		/// exists; otherwise the level keeps its own.
		/// </summary>
		private void InitCustomLevel(){
			ICustomLevel custom_level = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
			ILevel level = levelList.level;
			if (custom_level != null) {
				level.energy = custom_level.energy;
			}
		}

		/// <summary>
		/// The avatar is always redrawn; buff items only refresh while the view is visible or in
		/// the background.
		/// </summary>
		void OnUpdateFightAvatar(int fightAvatarID){
			RefreshAvatar(fightAvatarID);
			if(this._viewState == UIFlow.ViewState.Visible || this._viewState == UIFlow.ViewState.Background)
		    {
				RefeshBuffItems(custom_level);
			}
		}
	}
}
