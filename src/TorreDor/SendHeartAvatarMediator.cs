/*
 * Drives the send-heart event gacha screen. Each draw picks a random, not-yet-drawn item from the
 * event's pool, records it, marks new characters, shows the result, spends the heart cost, logs
 * and saves. Avatar items also recompute buff totals; mini characters are shown with their skill.
 * RefreshView resets per-opening state, and when ads are on it syncs server time first if needed
 * before working out rewarded-ad availability. Availability uses an ad count and last ad time
 * stored on the user, reset on a later server day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pitaya.Services;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class SendHeartAvatarMediator : ManagedMediator<ISendHeartAvatarView>
	{
		private const string UI_EVENT_SHOW_GACHA = "!ShowGacha";

		private bool hasNew = true;

		/// <summary>
		/// True when the drawn character id is absent from the ids derived from owned items and
		/// minis; cleared in RefreshView.
		/// </summary>
		private bool isNewAvatar;

		/// <summary>
		/// Read before AddGachaItemOfPool records the draw; chooses the result layout and whether
		/// myPageData.newItem is set.
		/// </summary>
		private bool isNewItem;

		/// <summary>
		/// Character of the latest draw; OnRefreshAvatar and RefreshScorePanel read it, so it must
		/// be set before they run.
		/// </summary>
		private int avatarID;

		private int diamondGachaCount;

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public IAvatarItemDic avatarItemDic { get; set; }

		[Inject]
		public IEventGachaItemDic eventGachaItemDic { get; set; }

		[Inject]
		public UpdateGachaDataSignal updateGachaData { get; set; }

		[Inject]
		public SaveUserSignal saveUserdata { get; set; }

		[Inject]
		public ICharacterInfoList characterInfoList { get; set; }

		[Inject]
		public IAvatarAnimationList animationList { get; set; }

		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }

		[Inject]
		public MissionDoneSignal missionDone { get; set; }

		[Inject]
		public IAvatarAnimationList avatarAnimationList { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public GetNewAvatarSignal getNewAvatarSignal { get; set; }

		[Inject]
		public TrackGachaSignal trackGachaSignal { get; set; }

		[Inject]
		public ITrackingService trackingService { get; set; }

		[Inject]
		public CommonTutorialSignal commonTutorialSignal { get; set; }

		[Inject]
		public IBuffDic buffDic { get; set; }

		[Inject]
		public IThemeLevelList themeLevelList { get; set; }

		[Inject]
		public RefreshGachaTipSignal refreshGachaTipSignal { get; set; }

		[Inject]
		public IAvatarAnimationList avatarAnimations { get; set; }

		[Inject]
		public IUIState uiState { get; set; }

		[Inject]
		public IPricing pricing { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }

		[Inject]
		public IMiniCharDic miniCharDic { get; set; }

		[Inject]
		public ISkillDic skillDic { get; set; }

		[Inject]
		public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }

		[Inject]
		public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }

		[Inject]
		public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

		[Inject]
		public IAdConfigDic adConfigDic { get; set; }

		[Inject]
		public IRewardDic rewardDic { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		/// <summary>
		/// TearDown removes the same nine handlers added here.
		/// </summary>
		protected override void WireUp()
		{
			view.onGachaDone += OnGachaDone;
			view.onCancel += OnCancel;
			view.onRefreshAvatar += OnRefreshAvatar;
			view.onRefreshScoreUp += OnRefreshScoreUp;
			view.checkHasNewItem += CheckHasNewItem;
			view.onNotEnoughHeart += OnNotEnoughHeart;
			view.onVedioAdFinish += OnVedioAdFinish;
			view.audioService = audioService;
			view.onShowVedioAd += OnShowVedioAd;
			view.onSetAnnouncementPanel += OnSetAnnouncementPanel;
		}

		protected override void TearDown()
		{
			view.onGachaDone -= OnGachaDone;
			view.onCancel -= OnCancel;
			view.checkHasNewItem -= CheckHasNewItem;
			view.onRefreshAvatar -= OnRefreshAvatar;
			view.onRefreshScoreUp -= OnRefreshScoreUp;
			view.onNotEnoughHeart -= OnNotEnoughHeart;
			view.onSetAnnouncementPanel -= OnSetAnnouncementPanel;
			view.onVedioAdFinish -= OnVedioAdFinish;
			view.onShowVedioAd -= OnShowVedioAd;
		}

		protected override void OnHide()
		{
			// The view is hidden only when its Hide animation finishes; the drag signal and asset
			// unload run right away.
			_managedView.TriggerAnimation("Hide", false, delegate
			{
				_managedView.Hide(null);
			});
			worldMapDragSignal.Dispatch();
			base.OnHide();
			Resources.UnloadUnusedAssets();
		}

		private bool IsGachaNewAvatar(int avatarID)
		{
			bool result = false;
			List<int> allAvatarIDByItem = user.avatarData.GetAllAvatarIDByItem();
			List<int> allMini = user.miniLevelData.GetAllMini();
			// An id not found among characters derived from owned items and minis counts as new.
			List<int> allAvatarID = characterInfoList.GetAllAvatarID(allAvatarIDByItem, allMini);
			if (!allAvatarID.Contains(avatarID))
			{
				result = true;
			}
			return result;
		}

		public void OnGachaDone()
		{
			int itemID = 0;
			// With every pool item already drawn, the method returns before spending hearts,
			// logging or saving.
			List<IEventGachaItem> newItemsOfPool = user.gachaData.GetNewItemsOfPool(eventGachaItemDic.GetGachaItemsByActivityId(activity.sendHeartActivityId));
			if (newItemsOfPool.Count == 0)
			{
				return;
			}
			IEventGachaItem randomItemByList = eventGachaItemDic.GetRandomItemByList(newItemsOfPool);
			itemID = randomItemByList.item_id;
			// An isMini value of 1 takes the mini path, where the item id is used as the mini id;
			// any other value is an avatar item.
			if (randomItemByList.isMini != 1)
			{
				isNewItem = user.gachaData.IsNewItem(itemID);
				user.gachaData.AddGachaItemOfPool(100, itemID);
				IAvatarItem avatarItemByID = avatarItemDic.GetAvatarItemByID(itemID);
				avatarItemByID.item_des = localizationService.GetText(avatarItemByID.item_des_key, new object[0]);
				avatarID = avatarItemByID.GetAvatarID();
				isNewAvatar = IsGachaNewAvatar(avatarID);
				// Fills view.oldScoreLevel; the second call after updateGachaData fills
				// view.newScoreLevel, and OnRefreshScoreUp shows the pair.
				CaculateScoreUp(avatarID, view.oldScoreLevel);
				OnRefreshAvatar("idle");
				if (isNewAvatar)
				{
					getNewAvatarSignal.Dispatch(avatarID);
					// Integer division then multiplication rounds down to a multiple of
					// CHARACTER_NUM_LIMIT, so variants share one marker; for a limit of 1000, id
					// 1234 becomes 1000. The Contains check avoids duplicates.
					int baseAvatarID = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT * CharacterConstants.CHARACTER_NUM_LIMIT;
					if (!uiState.avatarState.getNewAvatarID.Contains(baseAvatarID))
					{
						uiState.avatarState.getNewAvatarID.Add(baseAvatarID);
					}
				}
				string itemName = localizationService.GetText("gacha_get_new", new object[1]
				{
					localizationService.GetText(avatarItemByID.item_name, new object[0])
				});
				updateGachaData.Dispatch();
				CaculateScoreUp(avatarID, view.newScoreLevel);
				// Only a first-time item is stored as the page's new item.
				if (isNewItem)
				{
					user.myPageData.newItem = itemID;
				}
				ShowGachaEnd(avatarItemByID, itemName);
				RefreshScorePanel();
			}
			else
			{
				// The mini path records the mini and localizes its story and skill text, but does
				// not compute buff totals.
				user.miniLevelData.AddMapGachaMiniID(itemID);
				ICharacterInfo characterInfo = characterInfoList.GetCharacterByMiniID(itemID);
				IMiniChar miniCharByID = miniCharDic.getMiniCharByID(itemID);
				miniCharByID.story_desc = localizationService.GetText(miniCharByID.story_key, new object[0]);
				ISkill skillByID = skillDic.getSkillByID(miniCharByID.skill_id);
				skillByID.detail = localizationService.GetText(skillByID.detailKey, new object[0]);
				avatarID = characterInfo.id;
				isNewAvatar = IsGachaNewAvatar(avatarID);
				OnRefreshAvatar("idle");
				if (isNewAvatar)
				{
					getNewAvatarSignal.Dispatch(avatarID);
					int baseAvatarID = avatarID / CharacterConstants.CHARACTER_NUM_LIMIT * CharacterConstants.CHARACTER_NUM_LIMIT;
					if (!uiState.avatarState.getNewAvatarID.Contains(baseAvatarID))
					{
						uiState.avatarState.getNewAvatarID.Add(baseAvatarID);
					}
				}
				string itemName = localizationService.GetText("gacha_get_new", new object[1]
				{
					localizationService.GetText(miniCharByID.minichar_name, new object[0])
				});
				updateGachaData.Dispatch();
				ShowGachaEnd_Gacha(miniCharByID, skillByID, itemName);
			}
			// Hearts are taken only if the balance covers the cost; a smaller balance is left as
			// it is.
			int sendAvatarCost = settings.sendAvatarCost;
			if (user.avatarHeart >= sendAvatarCost)
			{
				user.avatarHeart -= sendAvatarCost;
				view.avatarHeart = user.avatarHeart;
			}
			Dictionary<string, string> logParams = new Dictionary<string, string>();
			logParams["type"] = "send_avatar_gacha";
			logParams["amount"] = 1.ToString();
			logParams["itemid"] = itemID.ToString();
			pitaya.pushLog(logParams);
			RefreshCoinDiamond();
			// Saves once pool, markers and hearts have all been updated.
			saveUserdata.Dispatch(false);
		}

		private void ShowGachaEnd(IAvatarItem avatarItem, string itemName)
		{
			// A repeat item uses the plain layout, with no theme name and the new-avatar flag
			// passed as false.
			if (!isNewItem)
			{
				view.RefreshGachaEnd(true, avatarItem, itemName, false, avatarID, avatarItem.item_des, "", null);
				return;
			}
			// A first-time item also looks up and localizes the character's theme name.
			IThemeLevel themeByID = themeLevelList.getThemeByID(characterInfoList.GetCharacterByID(avatarID).themeID);
			themeByID.themeName = localizationService.GetText(themeByID.themeName_key, new object[0]);
			view.RefreshGachaEnd(false, avatarItem, itemName, isNewAvatar, avatarID, avatarItem.item_des, themeByID.themeName, delegate
			{
			});
		}

		private void ShowGachaEnd_Gacha(IMiniChar miniChar, ISkill skill, string itemName)
		{
			view.RefreshGachaEnd_Mini(true, miniChar, skill, itemName, isNewAvatar, avatarID, miniChar.story_desc, "", null);
		}

		/// <summary>
		/// Sums the score, skill and speed bonuses over every buff of every owned item of the
		/// avatar. The given list is overwritten in place as [score, skill, speed]. For example,
		/// buffs (10,0,5) and (5,2,0) give [15,2,5].
		/// </summary>
		private void CaculateScoreUp(int avatarID, List<int> scoreUp)
		{
			List<int> itemIDOfAvatar = user.avatarData.GetItemIDOfAvatar(avatarID);
			List<IAvatarItem> avatarGotItems = avatarItemDic.GetAvatarGotItems(itemIDOfAvatar);
			IBuff buff = null;
			int scoreUpSum = 0;
			int skillUpSum = 0;
			int speedUpSum = 0;
			for (int i = 0; i < avatarGotItems.Count; i++)
			{
				List<int> buffList = avatarGotItems[i].GetBuffList();
				for (int j = 0; j < buffList.Count; j++)
				{
					buff = buffDic.getBuffById(buffList[j]);
					scoreUpSum += buff.score_up;
					skillUpSum += buff.skill_up;
					speedUpSum += buff.speed_up;
				}
			}
			scoreUp.Clear();
			scoreUp.Add(scoreUpSum);
			scoreUp.Add(skillUpSum);
			scoreUp.Add(speedUpSum);
		}

		private void RefreshCoinDiamond()
		{
			// Formats the heart balance with group separators using the current culture, e.g.
			// 12345 as 12,345.
			view.heartText = user.avatarHeart.ToString("n0");
		}

		public override void RefreshView()
		{
			try
			{
				worldMapHideAvatarSignal.Dispatch(false);
				worldMapHideFriendAvatarSignal.Dispatch(false);
				audioService.Play(AudioId.MenuAppearance, true);
				view.avatarAnimationList = avatarAnimationList;
				hasNew = user.gachaData.HasNewItemOfPool(eventGachaItemDic.GetGachaItemsByActivityId(activity.sendHeartActivityId));
				view.avatarHeart = user.avatarHeart;
				view.cost = settings.sendAvatarCost;
				view.activityThemeName = localizationService.GetText("eventgacha_theme_name_" + activity.sendHeartActivityId, new object[0]);
				view.activityTimeString = localizationService.GetText("event_gacha_time_" + activity.sendHeartActivityId, new object[0]);
				// Clears the previous opening's result flags so they cannot affect this one.
				isNewItem = false;
				isNewAvatar = false;
				view.Refresh();
				view.SetState(0, null);
				RefreshCoinDiamond();
				// The ad button starts disabled; RefreshAdView enables it now if the server clock
				// is already synced, or later from RespGetServerDate.
				view.SetVedioAdActive(false, DateTime.Now, DateTime.Now, true);
				if (adConfigDic.IsAdOn())
				{
					if (!pitaya.isServerConect)
					{
						pitaya.getServerDate(RespGetServerDate);
					}
					RefreshAdView();
				}
			}
			catch (Exception)
			{
				string logTag = "GachaMediator RefreshView ";
				bool audioNull = audioService == null;
				bool viewNull = view == null;
				bool userNull = user == null;
				bool userGachaNull = userNull || user.gachaData == null;
				bool activityNull = activity == null;
				bool trackingNull = trackingService == null;
				bool trackingPersistentNull = trackingNull || trackingService.persistentData == null;
				bool trackingDataNull = trackingPersistentNull || trackingService.persistentData.data == null;
				Log.Error(logTag, "audionnull->" + audioNull + ";viewnull->" + viewNull + ";usernull->" + userNull + ";usergachanull->" + userGachaNull + ";activitynull->" + activityNull + ";trackSernull->" + trackingNull + ";trackperdatanull->" + trackingPersistentNull + ";trackdatanull->" + trackingDataNull);
			}
		}

		/// <summary>
		/// On status 200, content is read as server time in seconds. It is stored as a DateTime
		/// shifted by nine hours, along with the realtime at sync, so current server time can be
		/// estimated later. Parse failures are logged with the raw JSON.
		/// </summary>
		private void RespGetServerDate(string json)
		{
			try
			{
				JSONNode response = JSON.Deserialize(json);
				if (response.GetInt("status", 0) == 200)
				{
					long serverSeconds = response.GetLong("content", 0L);
					pitaya.serverDate = pitaya.DateTimeFromUnixTimestampMillis(serverSeconds * 1000).AddHours(9.0);
					pitaya.gameTimeOfLastSynServer = Time.realtimeSinceStartup;
					pitaya.isServerConect = true;
					RefreshAdView();
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to parse getServerTime : " + json, ex.Message);
			}
		}

		private void RefreshScorePanel()
		{
			ICharacterInfo characterByID = characterInfoList.GetCharacterByID(avatarID);
			List<int> itemIDOfAvatar = user.avatarData.GetItemIDOfAvatar(avatarID);
			// Everything is collected when the character's mini is owned and its owned item count
			// equals the character's item count.
			bool allGot = user.miniLevelData.isMapMiniGot(characterByID.miniChar) && characterByID.getItemsID().Count == itemIDOfAvatar.Count;
			// Another gacha is possible once gachaCredit reaches 100.
			int enableGetGacha = (user.gachaData.gachaCredit >= 100) ? 1 : 0;
			view.RefreshAvatarScorePanel(isNewItem, isNewAvatar, enableGetGacha == 1, allGot);
		}

		/// <summary>
		/// Shows the world-map avatars again, which RefreshView hid, before closing.
		/// </summary>
		private void OnCancel()
		{
			worldMapHideAvatarSignal.Dispatch(true);
			worldMapHideFriendAvatarSignal.Dispatch(true);
			refreshGachaTipSignal.Dispatch();
			managedViewEvent.Dispatch("!Close");
		}

		protected override void OnEsc()
		{
			base.OnEsc();
			view.OnEsc();
		}

		/// <summary>
		/// Sums buffs like CaculateScoreUp, but for one item, and returns three localized lines; an
		/// unknown item id gives an empty list.
		/// </summary>
		private List<string> GetScoreUp(int itemID)
		{
			List<string> scoreUpTexts = new List<string>();
			IAvatarItem avatarItemByID = avatarItemDic.GetAvatarItemByID(itemID);
			if (avatarItemByID == null)
			{
				return scoreUpTexts;
			}
			IBuff buff = null;
			int scoreUpSum = 0;
			int skillUpSum = 0;
			int speedUpSum = 0;
			List<int> buffList = avatarItemByID.GetBuffList();
			for (int i = 0; i < buffList.Count; i++)
			{
				buff = buffDic.getBuffById(buffList[i]);
				scoreUpSum += buff.score_up;
				skillUpSum += buff.skill_up;
				speedUpSum += buff.speed_up;
			}
			scoreUpTexts.Add(localizationService.GetText("avatarscreen_normal_score") + ": +" + scoreUpSum);
			scoreUpTexts.Add(localizationService.GetText("avatarscreen_skill_score") + ": +" + skillUpSum);
			scoreUpTexts.Add(localizationService.GetText("avatarscreen_skill_charge") + ": +" + speedUpSum);
			return scoreUpTexts;
		}

		private void OnNotEnoughHeart()
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("not_enough_heart");
			commonConfirmContext.titleLabel = "";
			commonConfirmContext.icon = "avatar_heart_icon";
			commonConfirmContext.state = 10;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		private void CheckHasNewItem()
		{
			bool hasNewItem = user.gachaData.HasNewItemOfPool(eventGachaItemDic.GetGachaItemsByActivityId(activity.sendHeartActivityId));
			// The sell-up marker appears once no undrawn items remain in the pool.
			view.SetSellUp(!hasNewItem);
		}

		/// <summary>
		/// Chooses the animation of the requested type from the avatar's owned items and mini, and
		/// updates the view's localized theme name.
		/// </summary>
		private void OnRefreshAvatar(string animtionType)
		{
			ICharacterInfo characterByID = characterInfoList.GetCharacterByID(avatarID);
			List<int> itemIDOfAvatar = user.avatarData.GetItemIDOfAvatar(avatarID);
			int miniIDByAvatar = user.miniLevelData.GetMiniIDByAvatar(characterByID);
			IAvatarAnimation animationOfType = avatarAnimations.GetAnimationOfType(avatarID, itemIDOfAvatar, miniIDByAvatar, animtionType);
			view.RefreshAvatar(characterByID, itemIDOfAvatar, miniIDByAvatar, animationOfType);
			IThemeLevel themeByID = themeLevelList.getThemeByID(characterByID.themeID);
			themeByID.themeName = localizationService.GetText(themeByID.themeName_key, new object[0]);
			view.themeName = themeByID.themeName;
		}

		private void OnRefreshScoreUp()
		{
			view.RefreshScoreUp(view.oldScoreLevel, view.newScoreLevel);
		}

		/// <summary>
		/// Adds one announcement entry listing the pool's undrawn items under the grid.
		/// </summary>
		private void OnSetAnnouncementPanel(GameObject announcementGrid, AnnouncementItem announcementItem)
		{
			List<IEventGachaItem> newItemsOfPool = user.gachaData.GetNewItemsOfPool(eventGachaItemDic.GetGachaItemsByActivityId(activity.sendHeartActivityId));
			GameObject announcementObject = NGUITools.AddChild(announcementGrid.gameObject, announcementItem.gameObject);
			announcementObject.GetComponent<AnnouncementItem>().InitItem_eventGacha(avatarItemDic, miniCharDic, newItemsOfPool);
		}

		/// <summary>
		/// Restores the music and sound preferences that OnShowVedioAd muted.
		/// </summary>
		private void OnVedioAdFinish()
		{
			audioService.SetUserPreferences(user.hasMusic, user.hasSound);
		}

		private void OnShowVedioAd()
		{
			IAdConfig adConfig = adConfigDic.GetAdConfig(5);
			rewardDic.GetItemByID(adConfig.rewardID);
			// When an ad is ready, the reward mail, time and count are saved before the ad plays.
			// Playback is queued on the main thread with a 0.2 delay after muting audio.
			if (AdService.Instance != null && AdService.Instance.IsAdReady())
			{
				audioService.SetUserPreferences(false, false);
				user.AddLocalMail(adConfig.mid, -1);
				// Server date plus realtime since sync; synced at realtime 100 and now 160 adds 60
				// seconds.
				DateTime now = pitaya.serverDate.AddSeconds(Time.realtimeSinceStartup - pitaya.gameTimeOfLastSynServer);
				DateTime nextTime = now.AddSeconds(adConfig.interval);
				user.lastVedioAdDateTimeGacha = now.ToString();
				user.lastVedioAdTimesGacha++;
				saveUser.Dispatch(false);
				// Reaching the configured count disables the button; otherwise it counts down to
				// now plus the interval.
				if (user.lastVedioAdTimesGacha >= adConfig.times)
				{
					view.SetVedioAdActive(false, now, now, true);
				}
				else
				{
					view.SetVedioAdActive(true, now, nextTime, false);
				}
				Loom.QueueOnMainThread(delegate
				{
					AdService.Instance.PlayAd("AddHeart");
				}, 0.2f);
				Dictionary<string, string> logParams = new Dictionary<string, string>();
				logParams["type"] = "send_avatar_ad";
				logParams["amount"] = 1.ToString();
				pitaya.pushLog(logParams);
			}
			else
			{
				commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
				commonConfirmContext.descLabel = localizationService.GetText("ad_adver_notok");
				commonConfirmContext.titleLabel = "";
				commonConfirmContext.callback = delegate
				{
				};
				commonConfirmContext.state = 8;
				managedViewEvent.Dispatch("!ShowCommonView");
			}
		}

		private void RefreshAdView()
		{
			DateTime serverNow = pitaya.serverDate.AddSeconds(Time.realtimeSinceStartup - pitaya.gameTimeOfLastSynServer);
			IAdConfig adConfig = adConfigDic.GetAdConfig(5);
			// No stored ad time means no ad yet today, so the button is available at once.
			if (string.IsNullOrEmpty(user.lastVedioAdDateTimeGacha))
			{
				view.SetVedioAdActive(true, serverNow, serverNow, false);
				return;
			}
			// This fallback is used only if parsing fails; it falls into the earlier-day branch
			// and resets the count.
			DateTime lastAdTime = pitaya.serverDate.AddDays(-2.0);
			try
			{
				lastAdTime = DateTime.Parse(user.lastVedioAdDateTimeGacha);
			}
			catch (Exception)
			{
			}
			// Same server day: the limit disables the button; otherwise it is available now, or
			// counts down to the last ad plus the interval. With interval 600, last ad 10:00 and
			// now 10:05, it counts down to 10:10.
			if (serverNow.ToString("yyyyMMdd") == lastAdTime.ToString("yyyyMMdd"))
			{
				if (user.lastVedioAdTimesGacha >= adConfig.times)
				{
					view.SetVedioAdActive(false, serverNow, serverNow, true);
					return;
				}
				DateTime nextAdTime = lastAdTime.AddSeconds(adConfig.interval);
				if (serverNow >= nextAdTime)
				{
					view.SetVedioAdActive(true, serverNow, serverNow, false);
				}
				else
				{
					view.SetVedioAdActive(true, serverNow, nextAdTime, false);
				}
			}
			else if (serverNow < lastAdTime)
			{
				view.SetVedioAdActive(false, serverNow, serverNow, true);
			}
			else
			{
				// Any earlier day starts a new count, saved after a 0.2 delay.
				user.lastVedioAdTimesGacha = 0;
				Loom.QueueOnMainThread(delegate
				{
					saveUser.Dispatch(false);
				}, 0.2f);
				view.SetVedioAdActive(true, serverNow, serverNow, false);
			}
		}
	}
}
