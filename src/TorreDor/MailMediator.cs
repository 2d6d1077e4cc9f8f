/*
 * Runs the mailbox screen. It fetches the mail list from the pitaya service, merges in the local
 * reward mails stored on the user, sorts them newest first and keeps at most 150, then answers the
 * view's events for claiming rewards, receiving and sending hearts, and claiming everything at
 * once. A shared mailList holds the entries currently known, and a successful claim removes an
 * entry from both mailList and the view; server mails are removed only after the service replies
 * with status 200. Claimed rewards are applied to the injected user model according to reward type
 * and saved through saveUser. A per-day heart counter kept in PlayerPrefs limits how many heart
 * mails can be taken. OnRegister must run before any view event fires, because it wires the
 * handlers and gives the view its data sources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	/// <summary>
	/// Binds to an IMailView. The mediator base supplies the view member that every handler below
	/// reads and calls.
	/// </summary>
	public class MailMediator : Mediator<IMailView>
	{
		/// <summary>
		/// Used when a server mail arrives with an empty or missing sender name; the localized
		/// friend suffix is appended after it, as for any other name.
		/// </summary>
		public const string DEFAULT_NAME = "Sumikko";
		/// <summary>
		/// PlayerPrefs key holding the day of year on which the heart counter was last started.
		/// </summary>
		public const string MAX_RECEIVE_MAIL_DAY = "receive_energy_day";
		/// <summary>
		/// PlayerPrefs key holding how many heart mails were received on that stored day.
		/// </summary>
		public const string MAX_RECEIVE_MAIL_COUNT = "receive_energy_count";
		/// <summary>
		/// Upper bound on entries kept after a fetch. The list is sorted newest first, so the
		/// oldest entries beyond this bound are the ones dropped.
		/// </summary>
		public const int MAX_MAIL_COUNT = 150;
		/// <summary>
		/// Player model that every claim changes; those changes are persisted only when saveUser is
		/// dispatched.
		/// </summary>
		[Inject]
		public IUser user { get; set; }
		[Inject]
		public IEnergy energy { get; set; }
		[Inject]
		public SaveUserSignal saveUser { get; set; }
		/// <summary>
		/// Network service. Each call here passes a callback that gets a raw JSON string, and only
		/// a status field of 200 is treated as success.
		/// </summary>
		[Inject]
		public Pitaya.Services.IPitayaService pitaya { get; set; }
		[Inject]
		public IFacebookService facebookService { get; set; }
		[Inject]
		public IImageCachingService imageCachingService { get; set; }
		/// <summary>
		/// Shared state for the common dialog: fields are filled here and then '!ShowCommonView'
		/// asks for the dialog to be shown. Paths that skip Reset only overwrite the fields they
		/// set themselves.
		/// </summary>
		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }
		[Inject]
		public UpdateMailSignal updateMail { get; set; }
		[Inject]
		public RefreshClipSignal refreshClip { get; set; }
		[Inject]
		public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }
		[Inject]
		public ILocalMailDic localMailDic { get; set; }
		[Inject]
		public IRewardDic rewardDic { get; set; }
		[Inject]
		public IBoostPurchase boostPurchase { get; set; }
		[Inject]
		public BuyBoostsSignal buyBoost { get; set; }
		[Inject]
		public IBuyBoostsEnvironment buyBoostsEnvironment { get; set; }
		[Inject]
		public TrackBoostSignalCrossContex trackBoostSignal { get; set; }
		[Inject]
		public ISkillDic skillDic { get; set; }
		[Inject]
		public ILevelList levelList { get; set; }
		/// <summary>
		/// Receives '!'-prefixed action strings such as '!ShowCommonView' and '!Cancel' that ask
		/// for dialogs, popups or closing.
		/// </summary>
		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }
		[Inject]
		public IAudioService audioService { get; set; }
		[Inject]
		public ILocalizationService localizationService { get; set; }
		/// <summary>
		/// Supplies maxReceiveEnergy (the daily heart cap), oneTapReceiveMail and the check for
		/// new-user local mails.
		/// </summary>
		[Inject]
		public ISettings settings { get; set; }
		[Inject]
		public INoticeList noticeList { get; set; }
		[Inject]
		public IActivityConfig activityConfig { get; set; }
		[Inject]
		public UpdateEventShopCurrency updateEventCurrency { get; set; }
		[Inject]
		public EscSignal escSignal { get; set; }
		[Inject]
		public IGachaItemDic gachaitemDic { get; set; }
		[Inject]
		public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }
		[Inject]
		public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }
		/// <summary>
		/// Subscribes every view and signal handler and gives the view the models it reads
		/// directly. base.OnRegister is called only after all of this wiring is done.
		/// </summary>
		public override void OnRegister()
		{
			view.onCancel += OnCancel;
			view.onMail += OnMail;
			view.onReceiveHeartMail += OnReceiveHeartMail;
			view.onSendHeartMail += OnSendHeartMail;
			view.onReceiveAwardMail += OnReceiveAward;
			view.onAll += OnAll;
            view.onHide += Hide;
			view.onShow += Show;
			view.onEnableMap += OnEnableMap;
            view.onReceiveFriendAddMail += OnReceiveFriendAddMail;
            view.onShowNoticeDetail += OnShowNoticeDetail;
            updateMail.AddListener(UpdateMail);
            refreshClip.AddListener(RefreshClip);
            // The view reads notices, activity config, user and localization by itself, so these
            // are assigned here instead of being passed with each call.
            view.noticeList = noticeList;
            view.activityConfig = activityConfig;
            view.user = user;
            view.localizationService = localizationService;
            escSignal.AddListener(OnEsc);
            base.OnRegister();
        }
		/// <summary>
		/// Returns the stored count, or 0 if it was never saved. It does not check whether the
		/// stored day is today, so OnAll first calls AddReceiveEnergyAcount(0) to start a new day
		/// if needed.
		/// </summary>
		private int GetReceiveEnergyAcount()
		{
			return PlayerPrefs.GetInt(MAX_RECEIVE_MAIL_COUNT, 0);
		}
		/// <summary>
		/// Adds value to the daily heart counter and reports whether a heart may be taken. If the
		/// stored day equals today's day of year, it returns false once the count has reached
		/// settings.maxReceiveEnergy; otherwise it adds value, saves and returns true. Example: cap
		/// 30 and count 29 today: a call with 1 stores 30 and returns true, and the next call
		/// returns false. A call with 0 is a pure check that also starts a new day. Only the day of
		/// year is compared, not the year.
		/// </summary>
		private bool AddReceiveEnergyAcount(int value)
		{
			if(PlayerPrefs.HasKey(MAX_RECEIVE_MAIL_DAY))
			{
				int lastDay = PlayerPrefs.GetInt(MAX_RECEIVE_MAIL_DAY);
				if(lastDay == System.DateTime.Now.DayOfYear)
				{
					int preReceiveAcount = PlayerPrefs.GetInt(MAX_RECEIVE_MAIL_COUNT, 0);
					if(preReceiveAcount >= settings.maxReceiveEnergy)
					{
						return false;
					}
					PlayerPrefs.SetInt(MAX_RECEIVE_MAIL_COUNT, preReceiveAcount + value);
					PlayerPrefs.Save();
					return true;
				}
			}
			// Reached when no day is stored or the stored day differs from today. The counter
			// restarts from value and the earlier total is discarded.
			PlayerPrefs.SetInt(MAX_RECEIVE_MAIL_DAY, System.DateTime.Now.DayOfYear);
			PlayerPrefs.SetInt(MAX_RECEIVE_MAIL_COUNT, value);
			PlayerPrefs.Save();
			return true;
		}
		/// <summary>
		/// Removes the same handlers that OnRegister added, so the view and the signals no longer
		/// call into this mediator after removal.
		/// </summary>
		public override void OnRemove()
		{
			view.onCancel -= OnCancel;
			view.onMail -= OnMail;
			view.onReceiveHeartMail -= OnReceiveHeartMail;
			view.onSendHeartMail -= OnSendHeartMail;
			view.onAll -= OnAll;
            view.onHide -= Hide;
			view.onShow -= Show;
			view.onEnableMap -= OnEnableMap;
            view.onReceiveAwardMail -= OnReceiveAward;
            view.onReceiveFriendAddMail -= OnReceiveFriendAddMail;
			view.onShowNoticeDetail -= OnShowNoticeDetail;
            updateMail.RemoveListener(UpdateMail);
            refreshClip.RemoveListener(RefreshClip);
            base.OnRemove();
            escSignal.RemoveListener(OnEsc);
        }

        /// <summary>
        /// Passes the global escape signal on to the view.
        /// </summary>
        private void OnEsc()
        {
            view.OnEsc();
        }

        /// <summary>
        /// Runs when the view opens. It dispatches false to both world-map avatar signals, plays
        /// the mailbox sound, and shows the one-tap button only when settings.oneTapReceiveMail is
        /// positive.
        /// </summary>
        protected void Show()
		{
			worldMapHideAvatarSignal.Dispatch(false);
			worldMapHideFriendAvatarSignal.Dispatch(false);
			audioService.Play(AudioId.MailBoxOpen);
			view.SetOneTapBtn(settings.oneTapReceiveMail > 0);
		}

		/// <summary>
		/// Runs when the view closes. It dispatches true to both avatar signals, the reverse of
		/// Show, and plays the same sound.
		/// </summary>
		protected void Hide()
		{
			worldMapHideAvatarSignal.Dispatch(true);
			worldMapHideFriendAvatarSignal.Dispatch(true);
            audioService.Play(AudioId.MailBoxOpen);
        }

		/// <summary>
		/// Sends '!Cancel' through managedViewEvent for whatever listens to it.
		/// </summary>
		private void OnCancel()
		{
			managedViewEvent.Dispatch("!Cancel");
		}
        /// <summary>
        /// Appends to mailList every local mail id stored on the user that GetLocalMail can
        /// resolve; ids with no definition or no reward are skipped. An exception, for example
        /// int.Parse failing on a malformed id, ends the loop silently and keeps the mails already
        /// added. It is called after the server mails are added and before sorting, so local mails
        /// are ordered with the rest by their stored time.
        /// </summary>
        private void AddAllLocalMail()
        {
            List<string> listOfLocalMail = user.localMail;
            if(listOfLocalMail == null)
            {
                return;
            }
            try
            {
                foreach (string mid in listOfLocalMail)
                {
                    MailData localMail = GetLocalMail(mid);
                    if (localMail == null)
                    {
                        continue;
                    }
                    mailList.Add(localMail);
                }
            }
            catch(Exception)
            {
            }
        }

		/// <summary>
		/// Two specific notice ids open their own popups. Any other notice is stored in
		/// noticeList.showNotice before '!ShowPopupNotice' is sent.
		/// </summary>
		private void OnShowNoticeDetail(INotice notice)
		{
			if(1001 == notice.id)
			{
				managedViewEvent.Dispatch("!ShowPopupCheckIn");
			}
			else if (1002 == notice.id)
            {
                managedViewEvent.Dispatch("!ShowContinousLoginBonus");
            }
			else
			{
				// Must be assigned before the dispatch, because the popup reads the notice from
				// the shared noticeList.
				noticeList.showNotice = notice;
                managedViewEvent.Dispatch("!ShowPopupNotice");
			}
		}

		/// <summary>
		/// Builds a MailData from an id of the form key&amp;time or key&amp;time&amp;num. The key
		/// looks up the local mail definition, time becomes the sort time, and the optional third
		/// part becomes num. Example: 'abc&amp;500&amp;3' gives key 'abc', time 500 and num 3.
		/// Returns null when the definition or its reward is missing. A missing second part, or a
		/// part that is not numeric, throws.
		/// </summary>
		private MailData GetLocalMail(string mid)
		{
			string[] key = mid.Split('&');
			string key_word = key [0];
			int timeNum = int.Parse(key[1]);
			int num = 0;
			// The amount part is optional. When it is absent, num stays 0 and the claim uses the
			// reward's own amount.
			if(key.Length > 2)
			{
				num = int.Parse(key[2]);
			}
			LocalMailData mail = localMailDic.GetMailByID(key_word);
			if(mail == null)
			{
				return null;
			}
            IReward reward = rewardDic.GetItemByID(mail.reward_id);
            if(reward == null)
            {
                Debug.LogError("GetLocalMail error: can't get local mail reward by key_word=" + key_word + " localMail.reward_id=" + mail.reward_id);
                return null;
            }
			// Marked local and typed 'reward', so claiming it skips the server request and removes
			// the id from the user's stored local mails.
			return new MailData()
			{
				local = true,
                mid = mid,
				time = timeNum,
				type = "reward",
                desc = localizationService.GetText(mail.desc_key), 			    
				showName = localizationService.GetText(mail.title_key),
				num = num,
				avatar = "",
				reward = reward
			};
		}


		/// <summary>
		/// Shows a message-only dialog saying the daily heart limit is reached. Reset clears
		/// leftover dialog fields first.
		/// </summary>
		private void ShowUptoEnergyLimit()
		{
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("mail_max_energy_limit");
			commonConfirmContext.titleLabel = "";
			commonConfirmContext.state = CommonConfirmState.MSG;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

        /// <summary>
        /// Claims all mail in one action and returns at once when the list is empty. Heart mails
        /// are gathered up to the remaining daily cap into one comma-separated receive request.
        /// ask_heart mails lead to one request that sends a heart to all their senders; those mails
        /// are then deleted. OtherMailOnAll handles reward mails. The requests go out
        /// independently, so their callbacks can return in any order.
        /// </summary>
        private void OnAll()
        {
			if(mailList.Count == 0)
			{
				return;
			}
			int allReceiveHeart = 0;
			string receiveMids = "";
			string heartMids = "";
			string send_heart_mids = "";
			// A 0 increment only starts a new day when the stored day has passed, so the count
			// read next belongs to today.
			AddReceiveEnergyAcount(0);
			int energyReceived = GetReceiveEnergyAcount();
			// The dialog is shown but the method goes on. Every heart mail is then skipped by the
			// check below, while ask_heart and reward mails are still handled.
			if (energyReceived >= settings.maxReceiveEnergy)
            {
				ShowUptoEnergyLimit();
            }
			List<MailData> receiveMails = new List<MailData>();
			List<MailData> sendHeartMails = new List<MailData>();
			for(int index = 0 ; index < mailList.Count ; index ++)
			{
				MailData mdata = mailList[index];
				if(mdata.type == "heart")
				{
					// Hearts are taken only while today's count plus those already picked stays
					// under the cap. Example: cap 30, 28 received and five heart mails: the first
					// two are taken (28 and 29 are below 30) and the other three stay in the list.
					if (energyReceived + allReceiveHeart < settings.maxReceiveEnergy)
					{
						if (!string.IsNullOrEmpty(receiveMids))
						{
							receiveMids += ",";
						}
                        receiveMids += mdata.mid;
						allReceiveHeart += 1;
						receiveMails.Add(mdata);
					}
				}
				else if(mdata.type == "ask_heart")
                {
					if (!string.IsNullOrEmpty(heartMids))
                    {
                        heartMids += ",";
                    }
					if (!string.IsNullOrEmpty(send_heart_mids))
                    {
                        send_heart_mids += ",";
                    }
                    // heartMids collects sender ids for sendMail, and send_heart_mids collects the
                    // mail ids to delete afterwards; both are comma-separated.
                    heartMids += mdata.sender;
                    send_heart_mids += mdata.mid;
					sendHeartMails.Add(mdata);
				}
			}
			if (!string.IsNullOrEmpty(receiveMids))
            {
                // On status 200, each claimed heart mail leaves the list and the view, user.energy
                // grows by the number claimed, and the daily counter advances by the same number.
                pitaya.recieveMail(receiveMids, (json) => {
					try
					{
						JSONNode result = JSON.Deserialize(json);
						if (result.GetInt("status", 0) == 200)
						{
							for (int i = 0; i < receiveMails.Count; i++)
                            {
                                MailData mdata = receiveMails[i];
                                RemoveMailData(mdata);
                                view.RemoveMail(mdata.mid);
                                view.RefrushMailNum(mailList.Count);
                            }
							user.energy += allReceiveHeart;
							saveUser.Dispatch(false);
							AddReceiveEnergyAcount(allReceiveHeart);
							allReceiveHeart = 0;
							view.RepositionList();
						}
					}
					catch(Exception e)
					{
						Log.Warning("Failed to receive all data: " + json, e.Message);
						ShowNetworkdError();
					}
                });
            }
            // One request sends a heart to every collected sender. The ask_heart mails are deleted
            // only after it succeeds, through DeleteSendHeartMail.
            if (!string.IsNullOrEmpty(heartMids))
            {
                pitaya.sendMail("heart", heartMids, 1, (json) => {
					try
					{
						JSONNode result = JSON.Deserialize(json);
						if (result.GetInt("status", 0) == 200)
						{
							DeleteSendHeartMail(send_heart_mids, sendHeartMails);
						}
					}
					catch (Exception e)
					{
						Log.Warning("Failed to receive all data: " + json, e.Message);
					}                   
                });
            }
			// Reward mails are handled without waiting for the heart requests above to return.
			OtherMailOnAll();
            // Saves at once; the energy granted later in the heart callback is saved again there.
            saveUser.Dispatch(false);
            audioService.Play(AudioId.MailRecive);
        }

        /// <summary>
        /// Claims every mail that has a reward, except infinite-heart rewards. Server mails go into
        /// one comma-separated request; on status 200, those mails and the local ones are applied
        /// through OnReceiveAwardOnAll, which totals amounts per icon, and one summary dialog
        /// follows. With no server mails, local mails are applied at once. If nothing was applied,
        /// a 'no more rewards' message is shown instead.
        /// </summary>
        private void OtherMailOnAll()
        {
            string receiveMids = "";
			Dictionary<string, int> rewardIcons = new Dictionary<string, int>();
			List<MailData> receiveMails = new List<MailData>();
			List<MailData> receiveMailsServer = new List<MailData>();
            for (int index = 0; index < mailList.Count; index++)
            {
                MailData mdata = mailList[index];
                IReward reward = mdata.reward;
                if (reward != null)
                {
                    // Infinite-heart rewards are skipped here and stay in the list, so they can
                    // only be claimed one at a time.
                    if(RewardHelper.IsInfiniteHeart(reward.type))
                    {
                        continue;
                    }

					// Only server mails need the receive request; local ones are claimed on the
					// client alone.
					if (!mdata.local)
					{
						if (!string.IsNullOrEmpty(receiveMids))
						{
							receiveMids += ",";
						}
						receiveMids += mdata.mid;
						receiveMailsServer.Add(mdata);
					}
					else
					{
						receiveMails.Add(mdata);
					}
                }
            }
            if (!string.IsNullOrEmpty(receiveMids))
            {
                pitaya.recieveMail(receiveMids, (json) => 
                {
                    try
                    {
                        JSONNode result = JSON.Deserialize(json);
                        // Local mails also wait for this reply, so a failed request leaves both
                        // kinds unclaimed and still listed.
                        if (result.GetInt("status", 0) == 200)
                        {
                            for (int i = 0; i < receiveMailsServer.Count; i++)
                            {
                                MailData mdata = receiveMailsServer[i];
								OnReceiveAwardOnAll(mdata, rewardIcons);
                                RemoveMailData(mdata);
                                view.RemoveMail(mdata.mid);
                                view.RefrushMailNum(mailList.Count);
                            }
							for (int i = 0; i < receiveMails.Count; i++)
                            {
                                MailData mdata = receiveMails[i];
								OnReceiveAwardOnAll(mdata, rewardIcons);
                                RemoveMailData(mdata);
                                view.RemoveMail(mdata.mid);
                                view.RefrushMailNum(mailList.Count);
                            }
							saveUser.Dispatch(false);
							// rewardIcons maps each icon to its total amount. When it has entries,
							// the summary dialog lists them.
							if(rewardIcons.Count > 0)
							{
								commonConfirmContext.Reset();
								commonConfirmContext.titleLabel = localizationService.GetText("receive_mail_all_title");
								commonConfirmContext.mailRewardIcons = rewardIcons;
	                            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
	                            commonConfirmContext.state = ModalType.ShopDunkaResource;
								managedViewEvent.Dispatch("!ShowCommonView");
							}
							else
							{
								// This branch does not call Reset, so only the fields set here are
								// replaced.
								commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
								commonConfirmContext.descLabel = localizationService.GetText("no_more_rewards_tip");		
								commonConfirmContext.titleLabel = localizationService.GetText("receive_mail_all_title");	
		                        // Empty callback: closing the dialog triggers nothing more.
		                        commonConfirmContext.callback = () =>
                                {

                                };          
								commonConfirmContext.state = CommonConfirmState.MSG;
		                        managedViewEvent.Dispatch("!ShowCommonView");					
							}
						}
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Failed to OnReceiveMail " + json, e.Message);
                        ShowNetworkdError();
                    }
                });
            }
			else
			{
				// No server request is needed here, so local rewards are applied right away and
				// the same choice of dialog follows.
				for (int i = 0; i < receiveMails.Count; i++)
                {
                    MailData mdata = receiveMails[i];
					OnReceiveAwardOnAll(mdata, rewardIcons);
                    RemoveMailData(mdata);
                    view.RemoveMail(mdata.mid);
                    view.RefrushMailNum(mailList.Count);
                }
				if(rewardIcons.Count > 0)
				{
					commonConfirmContext.Reset();
					commonConfirmContext.titleLabel = localizationService.GetText("receive_mail_all_title");
					commonConfirmContext.mailRewardIcons = rewardIcons;
                    commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                    commonConfirmContext.state = ModalType.ShopDunkaResource;
					managedViewEvent.Dispatch("!ShowCommonView");
				}
				else
				{
					commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
					commonConfirmContext.descLabel = localizationService.GetText("no_more_rewards_tip");		
					commonConfirmContext.titleLabel = localizationService.GetText("receive_mail_all_title");	
                    commonConfirmContext.callback = () =>
                    {

                    };          
					commonConfirmContext.state = CommonConfirmState.MSG;
                    managedViewEvent.Dispatch("!ShowCommonView");					
				}
			}
            
        }

		/// <summary>
		/// Claims a single reward mail. A server mail is removed and rewarded only after a 200
		/// reply. A local mail is rewarded immediately and needs no request.
		/// </summary>
		private void OnReceiveAward(MailData mailData)
		{
			if(!mailData.local)
			{
	            pitaya.recieveMail(mailData.mid, (json) => 
	            {
	                try
	                {
	                    JSONNode result = JSON.Deserialize(json);
	                    if (result.GetInt("status", 0) == 200)
	                    {
	                        view.RemoveMail(mailData.mid);
	                        // Returns false when the mail is already gone, for example when a
	                        // claim-all finished first. The reward is then not granted a second
	                        // time.
	                        if(RemoveMailData(mailData))
	                        {
								OnReceiveAwardWithConfirm(mailData, true);
	                        }
	                    }
	                }
	                catch (Exception e)
	                {
	                    Log.Warning("Failed to OnReceiveMail " + json, e.Message);
						ShowNetworkdError();
	                }
	            });
			}
			else
			{
				OnReceiveAwardWithConfirm(mailData, true);
				view.RemoveMail(mailData.mid);
				RemoveMailData(mailData);
			}
		}

		/// <summary>
		/// One-button dialog used when a reply fails or cannot be parsed. It does not call Reset,
		/// so other fields keep their earlier values.
		/// </summary>
		private void ShowNetworkdError()
		{
            commonConfirmContext.descLabel = localizationService.GetText("network_connect_fail");
            commonConfirmContext.state = CommonConfirmState.OneButton;
            managedViewEvent.Dispatch("!ShowCommonView");  
		}

        /// <summary>
        /// Applies one mail's reward to the user by reward type, saves, and, when showConfirm is
        /// true, shows a dialog with the icon and amount. The amount is the reward's num made
        /// positive; for a local mail with a positive num, that num is used instead. The avatar
        /// head and banner branches show their own dialog and turn showConfirm off, so only one
        /// dialog appears. A type that no branch matches changes nothing, but the mail is still
        /// saved and confirmed.
        /// </summary>
        private void OnReceiveAwardWithConfirm(MailData mailData, bool showConfirm)
        {
            IReward reward = mailData.reward;
			// A negative num counts as its absolute value, so -5 becomes 5.
			int rewardAmount = reward.num;
			if(rewardAmount < 0)
			{
				rewardAmount = -rewardAmount;
			}
            if (mailData.local)
            {
				if(mailData.num > 0)
				{
					rewardAmount = mailData.num;
				}
                // Removes the id from the user's stored local mails so the next fetch does not
                // rebuild it.
                user.RemoveLocalMail(mailData.mid);
                string[] mid = mailData.mid.Trim().Split(new char[] { '&' });
                // Only ids with exactly two parts are recorded as new-user mails: 'abc&500'
                // appends 'abc;', while 'abc&500&3' is not recorded.
                if (mid.Length == 2)
                {
                    if(settings.IsNewUserLocalMail(mid[0]))
                    {
                        user.newUserGotLocalMails += mid[0]+";";
                    }
                }
            }
            // Diamonds are capped at 999 per mail, so 1500 becomes 999. The change is reported
            // through syncEcnomicLaw with a tag built from the reward id.
            if (reward.type == (int)Reward.REWARD_TYPE.DIAMOND)
			{
				if(rewardAmount > 999)
				{
					rewardAmount = 999;
				}
                pitaya.syncEcnomicLaw(user.HandleCurrency(rewardAmount, false, "MailR" + reward.id), "MailR" + reward.id);
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.HEART)
			{
				user.energy += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.MAIL_FRIEND_POINT)
            {
                user.friendPoint += rewardAmount;
            }
            else if(reward.type == (int)Reward.REWARD_TYPE.MAIl_FB_FRIEND_POINT)
            {
                user.friendPoint += rewardAmount;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.COIN)
			{
                pitaya.syncEcnomicLaw(user.HandleCoin(0, 0, rewardAmount, "", 0), "MailR" + reward.id);
			}
			else if (reward.type == (int)Reward.REWARD_TYPE.GACHA_TICKET)
			{
				user.gachaData.gachaTicket += rewardAmount;
			}
            else if (Reward.IsSpecialTicket(reward.type))
            {
                user.gachaData.AddSpeiciTicket(reward.type, rewardAmount);
            }
            else if(reward.type == 21 || reward.type == 81 ||
				reward.type == 78)
            {
                user.eventShopData.AddEventCurrency(reward.type, rewardAmount);
                updateEventCurrency.Dispatch();
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.ADD_HEART_LIMIT)
			{
				user.add_heart_limit += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.AVATAR_HEART)
			{
				user.avatarHeart += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.REVIVE_TICKET)
            {
                user.reviveTicket += rewardAmount;
            }
            else if(RewardHelper.IsInfiniteHeart(reward.type))
            {
				// Turns the type into a number of minutes through the shared infinite item list
				// and extends the user's infinite-heart end time by it.
				int infiniteHeartMinutes = ModelInstance.Instance.infiniteItemList.GetInfiniteHeartMinutes(reward.type);
				user.AddInfiniteHeartEndDateTime(infiniteHeartMinutes);
            }
            else if(RewardHelper.IsAvatarHead(reward.type))
            {
                showConfirm = false;
                // Types above 10000 go to AddGiftDHead unchanged; other types pass the value
                // modulo 1000, so 1023 passes 23.
                if(reward.type > 10000)
                {
                    user.AddGiftDHead(reward.type);
                }
                else
                {
                    user.AddGiftHead(reward.type % 1000);
                }
                commonConfirmContext.Reset();
				commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
				commonConfirmContext.icon = reward.icon;
				commonConfirmContext.num = rewardAmount;
                commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                commonConfirmContext.state = 1;
                managedViewEvent.Dispatch("!ShowCommonView");	
            }
            else if(RewardHelper.IsAvatarBanner(reward.type))
            {
                showConfirm = false;
                // Banners are stored as strings, and this check keeps duplicates out of the list.
                if(!user.totalBanners.Contains(reward.type.ToString()))
                {
                    user.totalBanners.Add(reward.type.ToString());
                }
                commonConfirmContext.Reset();
                commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
                commonConfirmContext.icon = reward.icon;
                commonConfirmContext.num = rewardAmount;
                commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                commonConfirmContext.state = 1;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.AVATAR_ITEM)
			{
				// reward.item holds the item id as text, and int.Parse throws if it is not
				// numeric. Ids of 0 or less and items already owned are ignored. Otherwise the
				// item is added under its theme, or an error is logged when the theme lookup gives
				// a negative id.
				int aditemID = int.Parse(reward.item);
				List<int> totalAvatarItems = user.gachaData.GetAllItems();
				if(aditemID > 0 && !totalAvatarItems.Contains(aditemID))
				{
					int tmpThemeID = gachaitemDic.GetThemeIDByID(aditemID);
					if (tmpThemeID >= 0) {
						user.gachaData.AddGachaItemOfPool (tmpThemeID, aditemID);
					} else {
                        Debug.LogError("Mail avatar item has no pool ,item id is " + aditemID);
					}
				}
			}
            else if(reward.type > 100)
            {
                buyBoostsEnvironment.completeHandler = null;
                boostPurchase.type = (BoostType)reward.type;
               
                buyBoost.Dispatch(rewardAmount, false);
            }
            saveUser.Dispatch(false);
            if(!showConfirm)
            {
                return;
            }
            commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText(reward.desc_key);
			commonConfirmContext.icon = reward.icon;
			commonConfirmContext.num = rewardAmount;
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch("!ShowCommonView");
        }


		/// <summary>
		/// Applies a reward the same way as OnReceiveAwardWithConfirm but shows no dialog and does
		/// not save. It adds the amount to rewards under the reward's icon, so the caller can show
		/// one summary and save once. It has no infinite-heart branch; OtherMailOnAll filters those
		/// out beforehand.
		/// </summary>
		private void OnReceiveAwardOnAll(MailData mailData, Dictionary<string, int> rewards)
		{
            IReward reward = mailData.reward;
			int rewardAmount = reward.num;
			if(rewardAmount < 0)
			{
				rewardAmount = -rewardAmount;
			}
            if (mailData.local)
            {
				if(mailData.num > 0)
				{
					rewardAmount = mailData.num;
				}
                user.RemoveLocalMail(mailData.mid);
                string[] mid = mailData.mid.Trim().Split(new char[] { '&' });
                if (mid.Length == 2)
                {
                    if(settings.IsNewUserLocalMail(mid[0]))
                    {
                        user.newUserGotLocalMails += mid[0]+";";
                    }
                }
            }
            if (reward.type == (int)Reward.REWARD_TYPE.DIAMOND)
			{
				if(rewardAmount > 999)
				{
					rewardAmount = 999;
				}
                pitaya.syncEcnomicLaw(user.HandleCurrency(rewardAmount, false, "MailR" + reward.id), "MailR" + reward.id);
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.HEART)
			{
				user.energy += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.MAIL_FRIEND_POINT)
            {
                user.friendPoint += rewardAmount;
            }
            else if(reward.type == (int)Reward.REWARD_TYPE.MAIl_FB_FRIEND_POINT)
            {
                user.friendPoint += rewardAmount;
            }
            else if (reward.type == (int)Reward.REWARD_TYPE.COIN)
			{
                pitaya.syncEcnomicLaw(user.HandleCoin(0, 0, rewardAmount, "", 0), "MailR" + reward.id);
			}
			else if (reward.type == (int)Reward.REWARD_TYPE.GACHA_TICKET)
			{
				user.gachaData.gachaTicket += rewardAmount;
			}
            else if (Reward.IsSpecialTicket(reward.type))
            {
                user.gachaData.AddSpeiciTicket(reward.type, rewardAmount);
            }
            else if(reward.type == 21 || reward.type == 81 ||
				reward.type == 78)
            {
                user.eventShopData.AddEventCurrency(reward.type, rewardAmount);
                updateEventCurrency.Dispatch();
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.ADD_HEART_LIMIT)
			{
				user.add_heart_limit += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.AVATAR_HEART)
			{
				user.avatarHeart += rewardAmount;
			}
			else if(reward.type == (int)Reward.REWARD_TYPE.REVIVE_TICKET)
            {
                user.reviveTicket += rewardAmount;
            }
            else if(RewardHelper.IsAvatarHead(reward.type))
            {
                if(reward.type > 10000)
                {
                    user.AddGiftDHead(reward.type);
                }
                else
                {
                    user.AddGiftHead(reward.type % 1000);
                }
            }
            else if(RewardHelper.IsAvatarBanner(reward.type))
            {
                if(!user.totalBanners.Contains(reward.type.ToString()))
                {
                    user.totalBanners.Add(reward.type.ToString());
                }
            }
			else if(reward.type == (int)Reward.REWARD_TYPE.AVATAR_ITEM)
			{
				int aditemID = int.Parse(reward.item);
				List<int> totalAvatarItems = user.gachaData.GetAllItems();
				if(aditemID > 0 && !totalAvatarItems.Contains(aditemID))
				{
					int tmpThemeID = gachaitemDic.GetThemeIDByID(aditemID);
					if (tmpThemeID >= 0) {
						user.gachaData.AddGachaItemOfPool (tmpThemeID, aditemID);
					} else {
                        Debug.LogError("Mail avatar item has no pool ,item id is " + aditemID);
					}
				}
			}
            else if(reward.type > 100)
            {
                buyBoostsEnvironment.completeHandler = null;
                boostPurchase.type = (BoostType)reward.type;
               
                buyBoost.Dispatch(rewardAmount, false);
            }
			// Amounts that share an icon are summed: two mails of 10 and 5 with the same icon give
			// 15.
			if(rewards.ContainsKey(reward.icon))
			{
				rewards[reward.icon] += rewardAmount;
			}
			else
			{
				rewards.Add(reward.icon, rewardAmount);
			}

        }

        /// <summary>
        /// Builds a tracking record for a boost given as a reward, priced at the skill's cost_1 or
        /// 0 when no skill is found, and dispatches it on the cross-context signal.
        /// </summary>
        private void AddBoostTrack(BoostType type)
        {
            ISkill skill = skillDic.getSkillByID((int)type);

            int boostAmount = user.boosts[type].amount;

            TrackBoosts.TrackBoostData data = new TrackBoosts.TrackBoostData
            {
                action_made = "reward",
                boost_name = type.ToString(),
                price = (skill != null) ? skill.cost_1 : 0,
                currency_type = "diamonds"
            };

            trackBoostSignal.Dispatch(data);
        }


		/// <summary>
		/// Receives one heart mail if today's cap is not yet reached, and shows the limit dialog
		/// otherwise. On a 200 reply the mail leaves the view; energy is added and saved only if
		/// the mail was still in mailList. The daily counter goes up by one in either case.
		/// </summary>
		private void OnReceiveHeartMail(string mid)
		{
			// A 0 increment only checks the cap and starts a new day if the stored one has passed.
			if (AddReceiveEnergyAcount(0))
			{
				pitaya.recieveMail(mid, (json) => {
					try
					{
						JSONNode result = JSON.Deserialize(json);
						if (result.GetInt("status", 0) == 200)
						{
							view.RemoveMail(mid);
							if(RemoveMailData(GetMail(mid)))
							{
								user.energy += 1;
								saveUser.Dispatch(false);
							}
							AddReceiveEnergyAcount(1);
						}
					}
					catch (Exception e)
					{
						Log.Warning("Failed to receive Mail data: " + json, e.Message);
						ShowNetworkdError();
					}                   
				});
			}
			else
			{
				ShowUptoEnergyLimit();
			}

		}

		/// <summary>
		/// Sends one heart to friend fid. On success, the ask mail mid is looked up in mailList and
		/// deleted through DeleteSendHeartMail.
		/// </summary>
		private void OnSendHeartMail(string mid, string fid)
		{
			pitaya.sendMail("heart", fid, 1, (json) => {
                try
                {
                    JSONNode result = JSON.Deserialize(json);
                    if (result.GetInt("status", 0) == 200)
                    {
                        List<MailData> mailsToDelete = new List<MailData>();
						mailsToDelete.Add(GetMail(mid));
						DeleteSendHeartMail(mid, mailsToDelete);
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("Failed to send Mail data: " + json, e.Message);
					ShowNetworkdError();
                }

            });
		}

        /// <summary>
        /// Claims a friend-add notice mail without waiting for a reply (the callback is null). It
        /// removes the mail locally at once and shows the friend-add dialog with a fixed
        /// illustration.
        /// </summary>
        private void OnReceiveFriendAddMail(MailData mailData)
        {
            JSONNode gift = JSON.Deserialize(mailData.giftJson);
			
            pitaya.recieveMail(mailData.mid, null);
            view.RemoveMail(mailData.mid);
            RemoveMailData(mailData);
            
            commonConfirmContext.descLabel = localizationService.GetText("popup_friend_add_notice");
            commonConfirmContext.icon = "friend_illust";
            commonConfirmContext.state = 9;
            commonConfirmContext.callback = null;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Sends a receive request for the comma-separated ids so the server clears those mails. On
        /// 200 it removes the given mails from the list and the view and updates the count.
        /// </summary>
        private void DeleteSendHeartMail(string mids, List<MailData> send_heart_mails)
        {
            pitaya.recieveMail(mids, (json) => {
                try
                {
                    JSONNode result = JSON.Deserialize(json);
                    if (result.GetInt("status", 0) == 200)
                    {
						for (int i = 0; i < send_heart_mails.Count; i++)
						{
							MailData mdata = send_heart_mails[i];
							RemoveMailData(mdata);
							view.RemoveMail(mdata.mid);
							view.RefrushMailNum(mailList.Count);
						}
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("Failed to DeleteSendHeartMail: " + json, e.Message);
					ShowNetworkdError();
                }
            });
        }

		/// <summary>
		/// Linear search by mid that returns the first match, or null.
		/// </summary>
		private MailData GetMail(string mid)
		{
			for(int i = 0 ; i < mailList.Count ; i ++)
			{
				MailData mdata = mailList[i];
				if(mdata.mid == mid)
				{
					return mdata;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the mail was present. Callers use this so each entry's reward is
		/// granted at most once.
		/// </summary>
		private bool RemoveMailData(MailData mdata)
		{
			if(mailList.Contains(mdata))
			{
				mailList.Remove(mdata);
				return true;
			}
			return false;
		}


        /// <summary>
        /// Set after the first successful load, so view.RecordPos runs only once for the life of
        /// this mediator.
        /// </summary>
        private bool recordPos = false;
        /// <summary>
        /// Loads the full mailbox. On 200 it rebuilds mailList from the content array, adds local
        /// mails, sorts newest first, trims to MAX_MAIL_COUNT and adds each entry to the view. Any
        /// exception, including a missing content array that makes the loop fail, shows the view's
        /// network error.
        /// </summary>
        private void OnMail()
        {   
			pitaya.getMailList((json) => {
                try
                {
	                JSONNode result = JSON.Deserialize(json);
	                if (result.GetInt("status", 0) == 200)
	                {
						mailList.Clear();
                        JSONArray mails = result.GetCollection("content", null);
                        MailData mailData = null;
						string type = "";
                        foreach (JSONNode mailNode in mails)
                        {
							type = mailNode.GetString("type", null);
							// A server 'reward' mail names a local definition by local_mid.
							// Appending '&0' gives GetLocalMail a time part it can parse, and
							// unknown definitions are skipped. The server's time replaces that 0
							// below.
							if("reward" == type)
							{
								mailData = GetLocalMail(mailNode.GetString("local_mid", "null") + "&" + 0);
                                if(mailData == null)
                                {
                                    continue;
                                }
							}
							else
                            {
                                mailData = new MailData();
                                mailData.type = type;
								mailData.opened = mailNode.GetBoolean("opened", false);
                                mailData.sender = mailNode.GetString("sender", null);
								mailData.name = mailNode.GetString("name", null);
								if(string.IsNullOrEmpty(mailData.name))
								{
									mailData.name = DEFAULT_NAME;
								}
								// The suffix is appended to every server name, including the
								// default one.
								mailData.name += " " + localizationService.GetText("friend_name_suffix");
								mailData.showName = GetNameByMailType(mailData.type, mailData.name);
								mailData.desc = GetDescByType(mailData.type, mailData.name);
                                mailData.avatar = mailNode.GetString("avatar", null);
                                mailData.num = mailNode.GetInt("num", 0);
								mailData.giftJson = mailNode.GetString("gift", "{\"type\":0,\"amount\":0}");
							}
							
							// Set for both branches, so reward mails built by GetLocalMail are
							// marked non-local and take the server's mid and time. They are
							// therefore claimed through the server.
							mailData.type = type;
                            mailData.local = false;
                            mailData.mid = mailNode.GetString("mid", null);
							mailData.time = mailNode.GetInt("time", 0);
							mailList.Add(mailData);
                        }

						AddAllLocalMail();

						// Sorts by time, largest first: times 300, 100, 200 become 300, 200, 100.
						mailList.Sort((MailData a, MailData b) => {
							return b.time.CompareTo(a.time);
						});

						// After sorting, the last entries are the oldest, so trimming removes the
						// oldest mails.
						while(mailList.Count > MAX_MAIL_COUNT)
						{
							MailData mdata = mailList[mailList.Count - 1];
							mailList.Remove(mdata);
                        }
						for(int i = 0 ; i < mailList.Count ; i ++)
						{
							mailData = mailList[i];
							view.AddItem(mailData, imageCachingService, user);
						}
						view.RefrushMailNum(mailList.Count);
						if(mailList.Count <= 0)
						{
							view.MailEmpty();
						}


						if(!recordPos)
						{
							view.RecordPos();
							recordPos = true;
						}
                    }
                }
                catch (Exception e)
                {
					view.NetWorkError();
                    Log.Warning("Failed to load Mail data: " + json, e.Message);
                }
            });
        }

		/// <summary>
		/// Rebuilds mailList from the server the same way as OnMail and updates the count and the
		/// empty state, but does not add items to the view.
		/// </summary>
		private void RefreshMail()
		{
			pitaya.getMailList((json) => {
				try
				{
					JSONNode result = JSON.Deserialize(json);
					if (result.GetInt("status", 0) == 200)
					{
						mailList.Clear();
						JSONArray mails = result.GetCollection("content", null);
						MailData mailData = null;
						string type = "";
						foreach (JSONNode mailNode in mails)
						{
							type = mailNode.GetString("type", null);
							if("reward" == type)
							{
								mailData = GetLocalMail(mailNode.GetString("local_mid", "null") + "&" + 0);
								if(mailData == null)
								{
									continue;
								}
							}
							else
							{
                                mailData = new MailData();
								mailData.type = type;
								mailData.opened = mailNode.GetBoolean("opened", false);
								mailData.sender = mailNode.GetString("sender", null);
								mailData.name = mailNode.GetString("name", null);
								if(string.IsNullOrEmpty(mailData.name))
								{
									mailData.name = DEFAULT_NAME;
								}
								mailData.name += " " + localizationService.GetText("friend_name_suffix");
								mailData.showName = GetNameByMailType(mailData.type, mailData.name);
								mailData.desc = GetDescByType(mailData.type, mailData.name);
                                mailData.avatar = mailNode.GetString("avatar", null);
                                mailData.num = mailNode.GetInt("num", 0);
								mailData.giftJson = mailNode.GetString("gift", "{\"type\":0,\"amount\":0}");
							}
							mailData.type = type;
							mailData.local = false;
							mailData.mid = mailNode.GetString("mid", null);
							mailData.time = mailNode.GetInt("time", 0);
							mailList.Add(mailData);
						}

						AddAllLocalMail();

						mailList.Sort((MailData a, MailData b) => {
							return b.time.CompareTo(a.time);
						});

						while(mailList.Count > MAX_MAIL_COUNT)
						{
							MailData mdata = mailList[mailList.Count - 1];
							mailList.Remove(mdata);
						}

						view.RefrushMailNum(mailList.Count);
						if(mailList.Count <= 0)
						{
							view.MailEmpty();
						}
						if(!recordPos)
						{
							view.RecordPos();
							recordPos = true;
						}
					}
				}
				catch (Exception e)
				{
					view.NetWorkError();
					Log.Warning("Failed to load Mail data: " + json, e.Message);
				}
			});
		}

		/// <summary>
		/// The mails currently held, shared by every handler. Server callbacks change it, so its
		/// contents depend on which requests have already returned.
		/// </summary>
		List<MailData> mailList = new List<MailData>();

		/// <summary>
		/// True only until the first UpdateMail call, which queues its refresh with 0.3 instead of
		/// 0.2 as the second argument.
		/// </summary>
		private bool isFirstUpdate = true;
		/// <summary>
		/// Answers the update signal by queuing RefreshMail through Loom.QueueOnMainThread.
		/// </summary>
		private void UpdateMail()
		{
			if(isFirstUpdate)
			{
				Loom.QueueOnMainThread(()=>{
					RefreshMail();
				}, 0.3f);
			}
			else
			{
				Loom.QueueOnMainThread(()=>{
					RefreshMail();
				}, 0.2f);
			}
			isFirstUpdate = false;
		}

		/// <summary>
		/// Passes the refresh signal on to the view's SetClip.
		/// </summary>
		private void RefreshClip()
		{
			view.SetClip();
		}

		/// <summary>
		/// 'friend' and 'reward' mails show the system title; any other type shows the sender's
		/// name.
		/// </summary>
		private string GetNameByMailType(string type, string name)
		{
			switch(type)
			{
				case "friend":
				    return localizationService.GetText("mail_system_title");
				case "reward":
					return localizationService.GetText("mail_system_title");
				default:
				    return name;
			}
		}


        /// <summary>
        /// Picks the description: ask_heart and heart use fixed texts, friend passes the sender
        /// name into its text, and any other type gets an empty string.
        /// </summary>
        private string GetDescByType(string type, string name)
        {
            if (type == "ask_heart")
            {
                return localizationService.GetText("mailbox_askenergy");
            }
            else if (type == "heart")
            {
                return localizationService.GetText("mailbox_getenergy");
            }
			else if (type == "friend")
			{
				return localizationService.GetText("mail_addfriend_desc", name);
			}
            return "";
        }

        /// <summary>
        /// Passes the view's request to enable or disable world-map dragging, tagged with the
        /// source 'Mail'.
        /// </summary>
        private void OnEnableMap(bool value)
        {
			forceWorldMapDragSignal.Dispatch(value, "Mail");
        }
    }
}
