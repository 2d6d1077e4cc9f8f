/*
 * Drives the friend ranking screen by turning view events and signals into Pitaya service calls,
 * then pushing the replies back into the view. WireUp subscribes the handlers and TearDown removes
 * the same set. RefreshView resets per-visit state, schedules the invite-count request and may
 * prompt a rename. getData requests the rank list, and LoadDataCallback merges it with official
 * accounts, sorts it by stars and assigns ranks. Hearts, friend deletion, invite codes and
 * Facebook login show dialogs by filling commonConfirmContext and dispatching "!"-prefixed names
 * on managedViewEvent.
 */
using Pitaya;
using Pitaya.Services;
using Alsanor.Foundation.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.mediation.impl;
using AppsFlyerSDK;

namespace TorreDor
{
	public class RankMediator : ManagedMediator<IRankView>
	{
		[Inject]
		public IUser user {
			get;
			set;
		}
		[Inject]
		public SaveUserSignal saveUser {
			get;
			set;
		}
		[Inject]
		public IPitayaService pitaya {
			get;
			set;
		}
		[Inject]
		public IFacebookService facebookService {
			get;
			set;
		}
		[Inject]
		public IImageCachingService imageCachingService {
			get;
			set;
		}
		[Inject]
		public UpdateInviteFriendDataSignal updateInviteData {
			get;
			set;
		}
		[Inject]
		public ICommonConfirm commonConfirmContext {
			get;
			set;
		}
		[Inject]
		public MissionDoneSignal missionDone {
			get;
			set;
		}
		[Inject]
		public ISettings settings {
			get;
			set;
		}
		[Inject]
		public IUIState uiState {
			get;
			set;
		}
		[Inject]
		public RenameSignal renameSignal {
			get;
			set;
		}
		[Inject]
		public RankBannerSetSignal rankBannerSet {
			get;
			set;
		}
		[Inject]
		public WorldMapHideAvatarSignal worldMapHideAvatarSignal {
			get;
			set;
		}
		[Inject]
		public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal {
			get;
			set;
		}

		/// <summary>
		/// Subscribes thirteen view events, the Facebook login event and three signals; TearDown
		/// must remove the same handlers so none run against a torn-down view.
		/// </summary>
		protected override void WireUp ()
		{
			view.onCancel += OnCancel;
			view.onInvite += OnInvite;
			view.onNextPage += OnNextPage;
			view.onLastPage += OnLastPage;
			view.onLoadData += OnLoadData;
			view.onUpdateInviteData+=OnUpdateInviteData;
			view.onSearch += OnSearch;
			view.onInputCode += OnInputCode;
			view.onSendHeart += OnSendHeart;
			view.onReceiveHeart += OnReceiveHeart;
			view.onDeleteFriend += OnDeleteFriend;
			view.onFacebookLogin += OnFacebookLogin;
			view.onBannerSetting += OnClickBannerSetting;
			facebookService.onLogin += UpdateLoginLabel;
			updateInviteData.AddListener (RefreshInviteCodeBt);
			renameSignal.AddListener (OnRename);
			rankBannerSet.AddListener (OnRankBannerSet);
		}
			
		/// <summary>
		/// Escape only acts when the screen stack string exactly equals one of these two stacks,
		/// with Rank on top of WorldMap or EventWorldMap and both HUDs; any other stack ignores the
		/// key.
		/// </summary>
		protected override void OnEsc()
		{
			if(uiFlow.screenStack.Equals("WorldMap|BottomAppHUD|AppHUD|Rank") || uiFlow.screenStack.Equals("EventWorldMap|BottomAppHUD|AppHUD|Rank")){
				base.OnEsc ();
				this.view.OnEsc ();
			}
		}

		protected override void TearDown ()
		{
			view.onCancel -= OnCancel;
			view.onInvite -= OnInvite;
			view.onNextPage -= OnNextPage;
			view.onLastPage -= OnLastPage;
			view.onLoadData -= OnLoadData;
			view.onUpdateInviteData-=OnUpdateInviteData;
			view.onSearch -= OnSearch;
			view.onInputCode -= OnInputCode;
			view.onSendHeart -= OnSendHeart;
			view.onReceiveHeart -= OnReceiveHeart;
			view.onDeleteFriend -= OnDeleteFriend;
			view.onFacebookLogin -= OnFacebookLogin;
			facebookService.onLogin -= UpdateLoginLabel;
			view.onBannerSetting -= OnClickBannerSetting;
			updateInviteData.RemoveListener (RefreshInviteCodeBt);
			renameSignal.RemoveListener (OnRename);
			rankBannerSet.RemoveListener (OnRankBannerSet);
		}

		/// <summary>
		/// The banner is applied only when Pitaya holds a non-empty user id; otherwise the signal
		/// is dropped.
		/// </summary>
		void OnRankBannerSet(string bannerID){
			var userid = "";
			var iddata = pitaya.GetPitayaUserIDData ();
			if (iddata != null && !string.IsNullOrEmpty(iddata.user_id)) {
				userid = iddata.user_id;
			}else{
				return;
			}
			view.SetRankBanner(bannerID, userid);
		}

		#region View event handlers
		/// <summary>
		/// Resets isInviteDataUpdated so the next invite or search action fetches the
		/// invited-friend list again. Invite progress is first drawn as 0 and replaced by
		/// GetInviteCountCBK once the request, queued with a 0.4 delay, returns.
		/// </summary>
		public override void RefreshView()
		{
			base.RefreshView();
			worldMapHideAvatarSignal.Dispatch (false);
			worldMapHideFriendAvatarSignal.Dispatch (false);
			audioService.Play (AudioId.MenuAppearance, true);
			isInviteDataUpdated = false;
			this.view.send_interval = settings.friend_send_heart_interval;
			this.view.friendPoint = this.user.friendPoint.ToString ();
			RefreshInviteCodeBt ();
			this.view.Refresh ();
			this.view.SetInviteProgress (0, settings.inviteGift, this.localizationService);
			Loom.QueueOnMainThread(()=>{
				this.pitaya.getInviteCount(GetInviteCountCBK);
			},0.4f);
			CheckRename ();
		}

		/// <summary>
		/// Fires when the name is empty or equals the localized default name. The ShowRename flag
		/// is set and saved before settings open, so the prompt appears at most once per user.
		/// </summary>
		void CheckRename(){
			string n = localizationService.GetText ("common_new_defaultname");
			if(string.IsNullOrEmpty(user.userName) || n == user.userName){
				if(!user.IsSetFlag (UserFlag.ShowRename)){
					Loom.QueueOnMainThread (() => {
						user.SetFlag (UserFlag.ShowRename);
						saveUser.Dispatch(true);
						this.uiState.rename = true;
						this.managedViewEvent.Dispatch ("!ShowSettings");
					},0.8f);
				}
			}
		}

		public void OnRename(){
			this.getData (1);
		}
		/// <summary>
		/// The first argument is true when the app version is not above settings.maxVersion. For
		/// example, "1.2.3" against "1.3.0" gives 2-3 = -1, so it is true. Versions with different
		/// segment counts always compare as -1, so they are also true.
		/// </summary>
		public void RefreshInviteCodeBt(){
			this.view.ShowInputCodeBt (CompareVersion (BuildEnvironmentConfig.current.appVersion.Split ('.'), settings.maxVersion.Split ('.')) <= 0, user.IsSetFlag (UserFlag.Invited));
		}
		/// <summary>
		/// Only a status of 200 updates the progress bar and rankState.inviteFriendsNum. Other
		/// statuses are ignored, and parse failures are logged.
		/// </summary>
		void GetInviteCountCBK(string json)
		{
			try {
				JSONNode node = JSON.Deserialize (json);
				int status = node.GetInt ("status", 0);
				if (status == 200) {
					int count = node.GetInt ("count", 0);
					this.view.SetInviteProgress (count, settings.inviteGift, this.localizationService);
					uiState.rankState.inviteFriendsNum = count;
				}
			} catch (Exception e) {
				Log.Warning ("Failed to load Invite count: " +json, e.Message);
			}
		}

		private void UpdateInviteFriend()
		{
		}

		/// <summary>
		/// Returns the difference of the first unequal numeric segment, or 0 if all are equal. For
		/// example, "2.10.0" against "2.9.5" gives 10-9 = 1. int.Parse throws on a non-numeric
		/// segment, and that exception reaches the caller.
		/// </summary>
		int CompareVersion(string[]verA,string[]verB){
			int ret = 0;
			if (verA.Length != verB.Length) {
				return -1;
			}
			for (int i = 0; i < verA.Length; i++) {
				ret = int.Parse (verA [i]) - int.Parse (verB [i]);
				if (ret != 0) {
					return ret;
				}
			}
			return 0;
		}

		/// <summary>
		/// Sends true to both world-map avatar signals, the opposite of the false sent in
		/// RefreshView.
		/// </summary>
		private void OnCancel()
		{
			worldMapHideAvatarSignal.Dispatch (true);
			worldMapHideFriendAvatarSignal.Dispatch (true);
			audioService.Play (AudioId.NeutralButton, true);
			managedViewEvent.Dispatch("!Cancel");
		}

		private void OnInvite()
		{
			OnUpdateInviteData ();
			managedViewEvent.Dispatch ("!ShowShare");
		}

		private void OnNextPage()
		{
			view.PageNum ++;
			view.RefreshFriends(imageCachingService,user,facebookService.state,user.friend_send_cd);
		}

		/// <summary>
		/// Page numbers are clamped so going back never drops below 1.
		/// </summary>
		private void OnLastPage()
		{
			view.PageNum --;
			if(view.PageNum <= 0)
			{
				view.PageNum = 1;
			}
			view.RefreshFriends(imageCachingService,user,facebookService.state,user.friend_send_cd);
		}
		#endregion

		#region Load

		public void OnLoadData()
		{
			this.getData(1);
		}

		/// <summary>
		/// The page is reset to 1 on every successful load, whichever page was requested.
		/// </summary>
		public void LoadDataCallback(string json)
		{
			try{
				RankData data = JSON.Deserialize<RankData>(json);
				view.PageNum = 1;

				view.friends = new List<FriendData>(data.content);

				//官方账号始终会插入在结果集中
				if(!string.IsNullOrEmpty(this.user.officalAcount1))
				{
					FriendData frienddata = new FriendData();
					frienddata.name = settings.officalAccout1_name;
					frienddata.uid = user.officalAcount1;
					frienddata.stars = settings.officalAccout1_star;
					frienddata.rank = 0;
					frienddata.fb_id = null;
					frienddata.level = settings.officalAccout1_level;
					frienddata.is_local = false;
					frienddata.avatar = settings.officalAccout1_avatar; 
					frienddata.banner = settings.officialAccout1_bg;
					view.friends.Insert(0, frienddata);
				}

				if(!string.IsNullOrEmpty(this.user.officalAcount2))
				{
					FriendData frienddata = new FriendData();
					frienddata.name = settings.officalAccout2_name;
					frienddata.uid = user.officalAcount2;
					frienddata.stars = settings.officalAccout2_star;
					frienddata.rank = 0;
					frienddata.fb_id = null;
					frienddata.level = settings.officalAccout2_level;
					frienddata.is_local = false;
					frienddata.avatar = settings.officalAccout2_avatar; 
					frienddata.banner = settings.officialAccout2_bg;
					view.friends.Insert(0, frienddata);
				}

				// Each uid in user.officialAccouts is looked up in settings.officialAccouts. Its
				// index reads the matching name, stars, level, avatar and banner from the parallel
				// settings lists. Uids missing from settings are skipped.
				for(int i = 0; i < user.officialAccouts.Count; i ++)
				{
					FriendData frienddata = new FriendData();
					string tempUid = user.officialAccouts[i];
					int index = settings.officialAccouts.IndexOf(tempUid);
					if(index < 0) continue;
					frienddata.name = settings.officialAccout_names[index];
					frienddata.uid = tempUid;
					frienddata.stars = settings.officialAccout_stars[index];
					frienddata.rank = 0;
					frienddata.fb_id = null;
					frienddata.level = settings.officialAccout_levels[index];
					frienddata.is_local = false;
					frienddata.avatar = settings.officialAccout_avatars[index]; 
					frienddata.banner = settings.officialAccouts_bg[index];
					view.friends.Insert(0, frienddata);
				}

				// Sorts by stars in descending order, then numbers ranks from 1. For example,
				// stars 30, 50 and 10 become ranks 2, 1 and 3. List.Sort is not stable, so ties
				// may swap order between loads.
				if(this.view.friends.Count > 0)
				{
					view.friends.Sort((FriendData a,FriendData b) =>{
						return b.stars.CompareTo(a.stars);
					});
					for (int i = 0; i < this.view.friends.Count; i++) {
						view.friends[i].rank = i+1;
					}
				}

				// The inner try keeps a rendering failure from being reported as a deserialization
				// failure.
				try{
					view.RefreshFriends(imageCachingService,user,facebookService.state,user.friend_send_cd);
					// Records one less than the entry count, and 0 for an empty or null list. For
					// example, 5 entries store 4.
					uiState.rankState.rankFriendsNum = view.friends == null ? 0 : view.friends.Count > 0 ? view.friends.Count-1 : 0;
				}catch(System.Exception){
					Log.Warning("Failed to RefreshFriends " +json , "");
				}
			}catch(System.Exception e)
			{
				Log.Warning("Failed to Deserialize ranking data: " +json , e.Message);
			}
		}

		/// <summary>
		/// The submitted star total adds regular and event level stars. For example, [3,2] and [1]
		/// give 6. A Facebook user name takes precedence over the local name, and an empty local
		/// name is replaced by the localized default before sending.
		/// </summary>
		void getData(int pageNum = 1){
			List<int> lStar = user.levelStars;
			int star = 0;
			foreach(int i in lStar){
				star+=i;
			}
			lStar = user.eventLevelStars;
			foreach(int i in lStar){
				star+=i;
			}

			if(string.IsNullOrEmpty(user.userName)){
				user.userName = localizationService.GetText ("common_new_defaultname");
			}

			pitaya.getRankList(pageNum, string.IsNullOrEmpty(facebookService.userName) ? user.userName : facebookService.userName, user.avatar, user.levelStars.Count, star, user.currentBanner, LoadDataCallback);
		}
	
		#endregion

		#region Invite
		/// <summary>
		/// Only one invited-friend request is made until the flag is cleared, either by RefreshView
		/// or by a failed reply.
		/// </summary>
		private void OnUpdateInviteData()
		{
			if (!isInviteDataUpdated) {
				isInviteDataUpdated = true;
				pitaya.getFriendList(FriendType.InvitedFriend,LoadInviteDataCallBack);
			}
		}

		/// <summary>
		/// A 200 reply replaces user.inviteFriends with the parsed content, then dispatches
		/// updateInviteData. That dispatch also reaches RefreshInviteCodeBt through its listener. A
		/// non-200 reply or an exception clears the guard flag so the next action retries, and an
		/// exception also shows the network error.
		/// </summary>
		public void LoadInviteDataCallBack(string json)
		{
			try {
				JSONNode node = JSON.Deserialize (json);
				int status = node.GetInt ("status", 0);
				if (status == 200) {
					JSONArray inviteArray = node.GetCollection ("content", null);

					FriendData data = null;
					this.user.inviteFriends.Clear ();
					foreach (JSONNode temp in inviteArray) {
						data = new FriendData ();
						data.fb_id = temp.GetString ("fb_id", null);
						data.uid = temp.GetString ("uid", null);
						data.level = temp.GetInt ("level", 0);
						data.stars = temp.GetInt ("stars", 0);
						data.name = temp.GetString ("name", null);
						data.banner = temp.GetString ("banner", null);
						this.user.inviteFriends.Add (data);
					}
					updateInviteData.Dispatch ();

					// The analytics call has its own try, so its failure is logged without
					// clearing the guard flag or showing a network error.
					try{
						if (user.inviteFriends.Count > 20)
						{
							Dictionary<string,string> data1 = new Dictionary<string,string>();
							AppsFlyer.trackRichEvent ("af_invite_friends_over_20", data1);
						}
					}catch(Exception)
					{
						UnityEngine.Debug.LogError("AppsFlyer:trackRichEvent Error");
					}
				} else {
					isInviteDataUpdated = false;
				}
			} catch (Exception e) {
				isInviteDataUpdated = false;
				view.NetWorkError ();
				Log.Warning ("Failed to load Invite data: " +json , e.Message);
			}
		}


		public void OnSearch()
		{
			OnUpdateInviteData ();
			managedViewEvent.Dispatch ("!ShowSearch");
		}

		#endregion

		#region Gift

		public void OnInputCode()
		{
			// A user already flagged as Invited gets an informational dialog with an empty
			// callback instead of the code entry screen.
			if(user.IsSetFlag(UserFlag.Invited))
			{
				commonConfirmContext.descLabel = localizationService.GetText ("invite_tips_already_invite");
				commonConfirmContext.num = 0;
				commonConfirmContext.state = CommonState.OnlyDescLabel_ManagedByMediator;
				commonConfirmContext.callback = ()=>{
				};
				managedViewEvent.Dispatch ("!ShowCommonView");
			}
			else
			{
				managedViewEvent.Dispatch ("!ShowInviteCode");
			}
		}

		/// <summary>
		/// Holds the uid of the most recent heart target.
		/// </summary>
		private string send_heart_id;
		/**
		 * Send Heart
		 */
		public void OnSendHeart(IRankItemView friend)
		{
			send_heart_id = friend.data.uid;
			audioService.Play (AudioId.NeutralButton, true);
			DateTime n = DateTime.Now;
			// The cooldown timestamp is written as local time before the request is sent, so it is
			// set even if the send fails.
			user.friend_send_cd[send_heart_id] = n.ToString();
			pitaya.sendMail("heart", friend.data.uid, 1, (string json) => {
				try {
					JSONNode node = JSON.Deserialize (json);
					int status = node.GetInt ("status", 0);

					// Friend points are added and saved only on a 200 reply, and the view animates
					// the new total for that friend's row.
					if (status == 200) {//send heart success
						user.friendPoint +=settings.sendHeartFriendPoint;
						view.PlayFriendPointAnim(friend.data.uid, user.friendPoint.ToString());
						saveUser.Dispatch (true);
					}
				} catch (Exception e) {
					Log.Warning ("Failed to send heart: " +json , e.Message);
				}

			});
			// The mission progress is dispatched right after the request is sent, without waiting
			// for its reply.
			missionDone.Dispatch (new MissionVO (10, 0, 1,false));
		}

		/**
		 * OnReceiveHeart
		 */
		public void OnReceiveHeart(IRankItemView friend)
		{
			audioService.Play (AudioId.NeutralButton, true);
			if (friend.user.recieve_heart == 1) {
				commonConfirmContext.descLabel = localizationService.GetText ("rank_energy_turn_on");
			} else {
				commonConfirmContext.descLabel = localizationService.GetText ("rank_energy_turn_off");
			}
			commonConfirmContext.state = CommonState.OnlyDescLabel_ManagedByMediator;

			saveUser.Dispatch (true);

			List<int> lSTars = user.levelStars;
			int star = 0;
			foreach(int i in lSTars){
				star+=i;
			}
			foreach(int i in user.eventLevelStars){
				star+=i;
			}

			if(string.IsNullOrEmpty(user.userName)){
				user.userName = localizationService.GetText ("common_new_defaultname");
			}

			int lvCount = 0;
			int lvStar = 0;
			int lvTotalStar = 0;

			// With no completed levels, the level count and last-level values stay 0.
			if(user.levelStars.Count>0){
				lvCount = user.levelStars.Count;
				lvStar = user.levelStars[user.levelStars.Count-1];
				lvTotalStar = user.levelScores[user.levelScores.Count-1];
			}

			pitaya.syncPlayerData(user.userName,user.avatar,star,user.levelStars.Count,lvCount,lvStar,lvTotalStar,user.recieve_heart,user.eventLevelScores.Count, user.currentBanner, null, false);

			managedViewEvent.Dispatch ("!ShowCommonView");
		}

		/// <summary>
		/// Carries the uid from OnDeleteFriend to ConfirmDeleteFriend, which runs later as the
		/// dialog callback.
		/// </summary>
		private string currentProcessUID = "";
		public void OnDeleteFriend(RankItemView friend)
		{
			this.commonConfirmContext.Reset ();
			this.commonConfirmContext.descLabel = localizationService.GetText ("frienddelete_confirm");
			this.commonConfirmContext.profile = friend.picture.sprite2D;
			this.commonConfirmContext.callback = ConfirmDeleteFriend;
			currentProcessUID = friend.data.uid;
			managedViewEvent.Dispatch ("!ConfirmDeleteFriend");
		}

		#endregion

		#region Login
		/// <summary>
		/// For a whitelisted user who is logged out, a confirm dialog is shown that calls Login.
		/// For a whitelisted user who is already logged in, nothing happens. Otherwise an
		/// "unavailable" message is shown.
		/// </summary>
		public void OnFacebookLogin()
		{
			if (settings.IsInWhiteList ()) {
				if (facebookService.state == FacebookState.LoggedOut) {
					this.commonConfirmContext.descLabel = localizationService.GetText ("fb_login_notice");
					this.commonConfirmContext.icon = "common_icon_error";
					this.commonConfirmContext.state = CommonState.ConfirmCancel_ManagedByMediator;
					this.commonConfirmContext.callback = delegate
					{
						facebookService.Login(); 
					};
					managedViewEvent.Dispatch("!ShowCommonView");
				}
			} else {
				this.commonConfirmContext.descLabel = localizationService.GetText ("common_tips_facebook_unavaliable");
				this.commonConfirmContext.state = CommonState.OnlyDescLabel; 
				this.commonConfirmContext.callback = null;
				managedViewEvent.Dispatch("!ShowCommonView");
			}
		}

		public void OnClickBannerSetting()
		{
			managedViewEvent.Dispatch ("!ShowBannerSettingView");
		}

		/// <summary>
		/// A uid held in officalAcount1 or officalAcount2 clears that slot. Only uids in
		/// user.officialAccouts are removed locally without a server call. Every other uid,
		/// including the two single slots, goes to pitaya.deleteFriend.
		/// </summary>
		private void ConfirmDeleteFriend()
		{
			this.view.friendPoint = this.user.friendPoint.ToString ();
			this.view.ConfirmDeleteFriend (currentProcessUID);
			audioService.Play (AudioId.NeutralButton, true);

			if (currentProcessUID == user.officalAcount1) {
				user.officalAcount1 = "";
				saveUser.Dispatch (false);
			} else if (currentProcessUID == user.officalAcount2) {
				user.officalAcount2 = "";
				saveUser.Dispatch (false);
			}

			if (user.officialAccouts.Contains (currentProcessUID)) {
				user.officialAccouts.Remove (currentProcessUID);
				saveUser.Dispatch (false);
			} else {
				pitaya.deleteFriend (currentProcessUID, null);
			}
		}

		/// <summary>
		/// After a login that ends LoggedIn, the Facebook button is removed and the rank list is
		/// reloaded 0.8 later. getData then sends the Facebook user name.
		/// </summary>
		private void UpdateLoginLabel()
		{
			
			if(facebookService.state == FacebookState.LoggedIn)
			{
				this.view.RemoveFacebook();
				Loom.QueueOnMainThread (() => {
					getData (1);
				},0.8f);
			}
		}
		#endregion

		/// <summary>
		/// Guards OnUpdateInviteData against repeated invited-friend requests. It is cleared by
		/// RefreshView and by failed replies.
		/// </summary>
		private bool isInviteDataUpdated;
	}
}
