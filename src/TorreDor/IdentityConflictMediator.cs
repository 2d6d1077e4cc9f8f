/*
 * Reacts to server social-ID results by driving the conflict view and the shared confirm dialog.
 * OnRegister subscribes to pitayaService callbacks, and each conflict stores its data. It then
 * shows either a one-button notice (new vs old social id) or the view's switch choice with
 * filled-in texts. Choosing the new id opens a yes/no confirmation whose callback shows the wait
 * view and hands the stored data back to the service, and a bind or resolve success hides the
 * view. The confirm context is shared, so each use sets its fields before dispatching
 * "!ShowCommonView".
 */
using System.Collections.Generic;
using UnityEngine;
using Pitaya.Services;

namespace TorreDor {
	public class IdentityConflictMediator: Alsanor.Strange.Mediators.Mediator<IIdentityConflictView> {
		/// <summary>
		/// Holds the last conflict received; OnChooseNewId_OW_Client does nothing while it is null,
		/// and the confirm callback sends this stored object.
		/// </summary>
		private SocialConflictData _socialConflictData;

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public IUserDataService userDataService  { get; set; }

		[Inject]
		public ILocalizationService localizationService  { get; set; }

		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }

		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public IFacebookService facebookService { get; set; }

		[Inject]
		public Pitaya.Services.IPitayaService pitayaService { get; set;}

		[Inject]
		public ShowWaitNetworkSignal showWaitSignal { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public UpdateGachaDataSignal updateGachaData { get; set; }

		/// <summary>
		/// Wires view events, the wait signal and service callbacks; OnRemove detaches each one,
		/// since the service events otherwise keep delegates bound to this mediator.
		/// </summary>
		public override void OnRegister() {
			base.OnRegister();

			view.chooseCurrentId += OnChooseCurrentId;
			view.chooseNewId_ow_client += OnChooseNewId_OW_Client;

			showWaitSignal.AddListener(ShowWaitView);

			pitayaService.OnSocialConflictIDCallback += OnSocialIdConflict;
			pitayaService.OnBindSocialIDCallback += OnBindSocialIDOK;
			pitayaService.OnResolveConflictCallback += OnResolveConflictOK;
		}

		public override void OnRemove() {
			view.chooseCurrentId -= OnChooseCurrentId;
			view.chooseNewId_ow_client -= OnChooseNewId_OW_Client;

			showWaitSignal.RemoveListener(ShowWaitView);

			pitayaService.OnSocialConflictIDCallback -= OnSocialIdConflict;
			pitayaService.OnBindSocialIDCallback -= OnBindSocialIDOK;
			pitayaService.OnResolveConflictCallback -= OnResolveConflictOK;

			// Base removal runs last, after every handler is detached.
			base.OnRemove();
		}

		private void OnSocialIdConflict(SocialConflictData conflictData) {
			_socialConflictData = conflictData;
			// Clears the view and the wait spinner before either follow-up is shown.
			view.Hide();
			view.HideWaitView();

			// Only these two conflict types lead anywhere; any other type just leaves the view
			// hidden.
			if (conflictData.conflictType == SocialConflictData.SocialConflictType. NEW_SOCIALID_VS_OLD_SOCIALID ) {
				commonConfirmContext.Reset();
				commonConfirmContext.descLabel = localizationService.GetText("can_not_bind_to_new_id", conflictData.conflictSocialData.SocialName);
				commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
				// MSG state with a null callback gives a single-button notice that does nothing on
				// close.
				commonConfirmContext.state = CommonConfirmState.MSG;
				commonConfirmContext.callback = null;
				this.managedViewEvent.Dispatch("!ShowCommonView");
			}
			else if (conflictData.conflictType == SocialConflictData.SocialConflictType.NO_SOCIALID_VS_OLD_SOCIALID) {
				// The switch text is formatted with the social name and the existing account's
				// maxLevelIndex.
				view.chooseNewText_S2C = localizationService.GetText("ui_identityconflict_switch_to_existing", conflictData.conflictSocialData.SocialName, conflictData.conflictUserData.maxLevelIndex);
				view.titleText = localizationService.GetText("ui_identityconflict_title");
				view.infoText = localizationService.GetText("ui_identityconflict_description");

				view.ShowConflict();
			}
		}

		private void OnBindSocialIDOK() {
			view.HideWaitView();
			view.Hide();

			// The success notice appears only when no loading screen instance exists, and it is
			// queued through Loom.QueueOnMainThread with a 0.5 argument.
			if (null == LoadingHandler.CurrentInstance)
			{
				Loom.QueueOnMainThread(delegate
				{
					this.commonConfirmContext.Reset();
					this.commonConfirmContext.descLabel = localizationService.GetText("bind_ok");
					this.commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
					this.commonConfirmContext.state = CommonConfirmState.MSG;
					this.commonConfirmContext.callback = null;
					this.managedViewEvent.Dispatch("!ShowCommonView");
					return;
				}, 0.5f);
			}
		}

		private void OnResolveConflictOK(){
			view.HideWaitView();
			view.Hide();
		}

		private void ShowWaitView() {
			view.ShowWaitView();
		}

		private void OnChooseCurrentId() {
			view.Hide();
		}

		/// <summary>
		/// A tap before any conflict arrives is ignored.
		/// </summary>
		private void OnChooseNewId_OW_Client() {
			if (this._socialConflictData != null)
			{
				this.commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
				this.commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
				this.commonConfirmContext.descLabel = localizationService.GetText("second_confirm_sever");
				this.commonConfirmContext.titleLabel = "";
				// Runs only after the player confirms; the wait view stays up until a bind or
				// resolve callback hides it.
				this.commonConfirmContext.callback = delegate
				{
					view.ShowWaitView();
					pitayaService.SyncConflictUserID(_socialConflictData);
					return;
				};
				this.commonConfirmContext.state = CommonConfirmState.CONFIRM;
				this.managedViewEvent.Dispatch("!ShowCommonView");
				return;
			}
		}

		/// <summary>
		/// Joins the ids of friends playing the game with commas, e.g. ids 1 and 2 become "1,2".
		/// Returns early when not logged in or when no ids were gathered.
		/// </summary>
		private void SyncFacebookFriendIds() {
			if (facebookService.state != FacebookState.LoggedIn) {
				return;
			}
			string facebookFriendIds = "";
			List<FacebookUser> facebookFriendUsers = facebookService.usersPlayingGame;
			if (facebookFriendUsers != null && facebookFriendUsers.Count > 0) {
				List<FacebookUserViewData> dataList = new List<FacebookUserViewData>();
				for (int i = 0; i < facebookFriendUsers.Count; i++) {
					FacebookUser user = facebookFriendUsers[i];
					if (i > 0) {
						facebookFriendIds += ",";
					}
					facebookFriendIds += user.facebookId;
				}
			}

			if (string.IsNullOrEmpty(facebookFriendIds)) {
				return;
			}

			pitayaService.syncFBFriendIds(facebookFriendIds);
		}
	}
}
